/*
 * Holds the number display for a bird sprite, which the division game fills in and copies between
 * birds.
 */
using UnityEngine;
using EduUtils.Visual;

namespace Games.Cap7.Game5
{
    public class Bird : MonoBehaviour {
        
        public ObjectSequenceNumberDisplay number;
        
    }
}
