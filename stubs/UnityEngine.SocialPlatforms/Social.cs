// Stand-in for the Unity engine: Social and UnityEngine.SocialPlatforms, the platform's sign-in and
// leaderboards and achievements. There is no platform here: the local user is not signed in,
// signing in answers false, reporting a score or an achievement's progress reports failure and no
// achievements load.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class NoPlatformUser : ILocalUser
        {
            public bool authenticated
            {
                get { return false; }
            }

            public void Authenticate(Action<bool> callback)
            {
                callback(false);
            }
        }

        static readonly ILocalUser s_localUser = new NoPlatformUser();

        public static ILocalUser localUser
        {
            get { return s_localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            callback(false);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            callback(false);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(new IAchievement[0]);
        }
    }
}
