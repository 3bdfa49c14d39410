// Stand-in for the maker's EduUtils library, namespace EduUtils.Events: mouse messages turned into
// one event with the clicked target.
using UnityEngine;
using EduUtils.Visual;

namespace EduUtils.Events
{
    public enum MouseEventType
    {
        MOUSE_DOWN = 0, MouseDown = 0, Down = 0,
        MOUSE_CLICK = 1, CLICK = 1,
        ENTER, OVER, EXIT
    }

    public abstract class GenericMouseEvent<T> : MonoBehaviour
    {
        public delegate void MouseDelegate(T target, MouseEventType type);
        public event MouseDelegate MouseEvent;

        protected abstract T Target { get; }

        void OnMouseDown() => MouseEvent?.Invoke(Target, MouseEventType.MOUSE_DOWN);
        void OnMouseUpAsButton() => MouseEvent?.Invoke(Target, MouseEventType.MOUSE_CLICK);
        void OnMouseEnter() => MouseEvent?.Invoke(Target, MouseEventType.ENTER);
        void OnMouseOver() => MouseEvent?.Invoke(Target, MouseEventType.OVER);
        void OnMouseExit() => MouseEvent?.Invoke(Target, MouseEventType.EXIT);
    }

    /// <summary>Mouse events of its GameObject.</summary>
    public class MouseEventSystem : GenericMouseEvent<GameObject>
    {
        protected override GameObject Target => gameObject;
    }

    /// <summary>Mouse events of the ObjectSequence on its GameObject.</summary>
    public class SequenceMouseEvent : GenericMouseEvent<ObjectSequence>
    {
        protected override ObjectSequence Target => GetComponent<ObjectSequence>();
    }

    public static class GameObjectExtensions
    {
        public static T GetOrAddComponent<T>(this GameObject go) where T : Component
            => go.GetComponent<T>() ?? go.AddComponent<T>();
    }
}
