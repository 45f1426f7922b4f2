// Stand-in for the Unity engine: Coroutine and the yield instructions (WaitForSeconds in scaled
// time, WaitForEndOfFrame, AsyncOperation); StandIn.Engine runs them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal float ResumeTime;
        internal int YieldFrame;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Routine = routine;
            MethodName = methodName;
            Stack.Push(routine);
        }

        internal void Stop()
        {
            Done = true;
            Owner._coroutines.Remove(this);
        }
    }

    /// <summary>Work that finishes later; a coroutine yielding it resumes the next frame, once the engine made it complete.</summary>
    public abstract class AsyncOperation : YieldInstruction
    {
        public abstract bool isDone { get; }

        internal abstract void Complete();
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
