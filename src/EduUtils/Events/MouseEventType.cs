namespace EduUtils.Events
{
    /// <summary>
    /// The mouse events that the event components raise.
    /// </summary>
    public enum MouseEventType
    {
        CLICK,
        MOUSE_DOWN,
        MOUSE_UP,
        ENTER,
        EXIT
    }
}
