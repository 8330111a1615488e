/*
 * Groups references to the jumping character's bubble, sprite sequence, number display and
 * resetter for the game script.
 */
using UnityEngine;
using EduUtils.Visual;

namespace Games.Cap8.Game6
{
    public class MushroomJumperChar : MonoBehaviour
    {
        public GameObject bula;
        public ObjectSequence character;
        public ObjectSequenceNumberDisplay nrDisplay;
        public EduUtils.GameUtil.ObjectResetter resetter;
    }
}
