/*
 * Holds an array of hour values and one minute value as public fields.
 */
using UnityEngine;

namespace Games.Cap10.Game5 {
    public class Hour : MonoBehaviour {
        public int[] hours;
        public int minutes;
    }
}
