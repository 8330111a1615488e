using EduUtils.Visual;

namespace EduUtils.Events
{
    /// <summary>
    /// Mouse events that report the ObjectSequence they sit on.
    /// </summary>
    public class SequenceMouseEvent : GenericMouseEvent<ObjectSequence>
    {
    }
}
