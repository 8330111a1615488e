using EduUtils.Visual;

namespace EduUtils.Events
{
    /// <summary>
    /// Mouse events that report the number display they sit on.
    /// </summary>
    public class NumberDisplayMouseEvent : GenericMouseEvent<ObjectSequenceNumberDisplay>
    {
    }
}
