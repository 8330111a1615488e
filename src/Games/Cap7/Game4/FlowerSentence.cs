/*
 * Shuffles each decorative flower of a sentence on start, rerolling until its sequence is on some
 * child other than index 0.
 */
using EduUtils.Visual;
using UnityEngine;

namespace Games.Cap7.Game4
{
    public class FlowerSentence : MonoBehaviour {
        public ObjectSequence missingWord;
        public ObjectSequence missingFlower;
        public ObjectSequence[] normalFlowers;

        void Start() {
            foreach(var f in normalFlowers) {
                while(f.CurrentChildIndex == 0)
                    f.setRandomCurrentChildIndex();
            }
        }
    }
}
