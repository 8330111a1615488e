/*
 * Per-penguin scene references: three calculation displays, the speech bubble, and where a caught
 * fish lands.
 */
using EduUtils.Visual;
using UnityEngine;

namespace Games.Cap5.Game4
{
    public class Pinguin: MonoBehaviour
    {
        public ObjectSequenceNumberDisplay firstTerm;
        public ObjectSequenceNumberDisplay secondTerm;
        public ObjectSequenceNumberDisplay resultTerm;
        public GameObject bubble;
        public Transform fishTarget;
    }
}
