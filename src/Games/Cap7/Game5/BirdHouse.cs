/*
 * Holds references to a house's dividend and divisor displays, its hidden bird sequence and its
 * house-sprite sequence, and defines a mouse event type whose handlers receive the clicked
 * BirdHouse.
 */
using EduUtils.Events;
using EduUtils.Visual;
using UnityEngine;

namespace Games.Cap7.Game5
{
    public class BirdHouse : MonoBehaviour {
        public ObjectSequenceNumberDisplay firstTerm;
        public ObjectSequenceNumberDisplay secondTerm;
        public ObjectSequence bird;
        public ObjectSequence house;
    }
    public class BirdHouseMouseEvent : GenericMouseEvent<BirdHouse> { }
}
