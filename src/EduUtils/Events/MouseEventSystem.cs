using UnityEngine;

namespace EduUtils.Events
{
    /// <summary>
    /// Mouse events that report the GameObject they sit on.
    /// </summary>
    public class MouseEventSystem : GenericMouseEvent<GameObject>
    {
    }
}
