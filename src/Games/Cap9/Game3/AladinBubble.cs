/*
 * Bubble sequence holding the letter and number sequences of its shown child.
 */
using UnityEngine;
using EduUtils.Visual;

namespace Games.Cap9.Game3
{
    public class AladinBubble : ObjectSequence
    {
        public ObjectSequence bubbleLetter;
        public ObjectSequence bubbleNumber;
    }
}
