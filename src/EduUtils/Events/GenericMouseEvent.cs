using UnityEngine;

namespace EduUtils.Events
{
    /// <summary>
    /// Turns the mouse messages on this object into MouseEvent, reporting the T that sits on the same
    /// object (or the object itself). ENTER and EXIT come only while MouseEventProccessor captures
    /// mouse moves.
    /// </summary>
    public class GenericMouseEvent<T> : MonoBehaviour where T : Object
    {
        public delegate void MouseDelegate(T target, MouseEventType type);

        public event MouseDelegate MouseEvent;

        void OnMouseDown()
        {
            Raise(MouseEventType.MOUSE_DOWN);
        }

        void OnMouseUp()
        {
            Raise(MouseEventType.MOUSE_UP);
        }

        void OnMouseUpAsButton()
        {
            Raise(MouseEventType.CLICK);
        }

        void OnMouseEnter()
        {
            if (MouseEventProccessor.Instance.captureMouseMouveEvents)
                Raise(MouseEventType.ENTER);
        }

        void OnMouseExit()
        {
            if (MouseEventProccessor.Instance.captureMouseMouveEvents)
                Raise(MouseEventType.EXIT);
        }

        private void Raise(MouseEventType type)
        {
            T target = gameObject as T;
            if (target == null)
                target = GetComponent<T>();
            MouseEvent?.Invoke(target, type);
        }
    }
}
