/*
 * A fish's number display, plus a Fish-typed mouse event that PinguinGame subscribes to.
 */
using UnityEngine;

namespace Games.Cap5.Game4
{
    public class Fish : MonoBehaviour
    {
        public EduUtils.Visual.ObjectSequenceNumberDisplay NumberDisplay;
    }

    public class FishMouseEvent : EduUtils.Events.GenericMouseEvent<Fish>
    {
        
    }
}
