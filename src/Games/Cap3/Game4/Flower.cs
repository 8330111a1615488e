/*
 * A clickable flower that records its position in Awake. Reset moves it back there, makes its
 * sprites opaque white and hides every syllable of every word.
 */
using UnityEngine;

namespace Games.Cap3.Game4
{
    public class Flower : MonoBehaviour
    {
        public FlowerWord[] words;
        private Vector3 originalPosition;

        private void Awake()
        {
            originalPosition = this.transform.position;
        }

        /// <summary>
        /// FlowerGame calls this before each round, after tweening good flowers away and fading
        /// them.
        /// </summary>
        public void Reset()
        {
            transform.position = originalPosition;
            foreach (var sprite in gameObject.GetComponentsInChildren<SpriteRenderer>())
            {
                sprite.color = Color.white;
            }

            foreach (var word in words)
            {
                foreach (var syllable in word.allWords)
                {
                    syllable.gameObject.SetActive(false);
                }
            }
        }
    }
}
