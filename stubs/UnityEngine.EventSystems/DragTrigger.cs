// Stand-in for the Unity engine: EventTrigger (UnityEngine.EventSystems) as the scene sets it on a
// scroll view: sends a drag's begin, steps (with the pointer's position) and end on its object to
// the listeners set in the scene.
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class DragTrigger : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public UnityEvent Begin = new UnityEvent();
        public UnityAction<Vector2> Drag;
        public UnityEvent End = new UnityEvent();

        public void OnBeginDrag(PointerEventData eventData)
        {
            Begin.Invoke();
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (Drag != null) Drag(eventData.position);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            End.Invoke();
        }
    }
}
