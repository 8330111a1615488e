/*
 * Draws a word as a row of ObjectSequence slots. Each slot shows one letter sprite, a caret sprite
 * follows the last letter, and the unused slots are hidden. The slots are then laid out left to
 * right by sprite width. Setting Word renders at once. Update also re-renders when the serialized
 * word field changes, including in edit mode, and re-lays out the row every frame.
 */
using System;
using System.Linq;
using EduUtils.Visual;
using UnityEngine;

namespace Games.Cap2.Game4
{
    [ExecuteInEditMode]
    public class WordRenderer : MonoBehaviour
    {
        public ObjectSequence[] letters;
        /// <summary>
        /// This is the child index a slot uses for the caret sprite; ArrangeLetters and
        /// DisableCarret recognise the caret by it.
        /// </summary>
        public int carretIndex = 31;
        public float carretWidth = 0.52F;
        public string definedLetters = "aăâbcdefghiîjklmnopqrsștțuvwxyz";
        public float padding = 0.1F;
        [SerializeField]
        private string word = "";
        private string oldWord = "";
        public string Word
        {
            get
            {
                return word;
            }
            set
            {
                word = value;
                oldWord = value;
                RenderWord(word);
            }
        }

        

        /// <summary>
        /// A word longer than the slot array, or one with any letter outside definedLetters, is
        /// rejected whole, and the previous rendering stays.
        /// </summary>
        public void RenderWord(string word)
        {
            if (word.Length > letters.Length)
            {
                return;
            }
            foreach (char c in word)
            {
                if (!definedLetters.Contains(c.ToString()))
                {
                    Debug.LogError(c + " is not a defined letter, method call will be ignored!");
                    return;
                }
            }
            
            int i;
            for (i = 0; i < word.Length; i++)
            {

                letters[i].setCurrentChildIndex(definedLetters.IndexOf(word[i]));

            }
            // With 8 slots and "mar", slots 0–2 show letters, slot 3 shows the caret, and slots
            // 4–7 are hidden. A word that fills every slot gets no caret.
            if (i < letters.Length)
            {
                for (int j = 0; j < letters.Length; j++)
                {
                    letters[j].gameObject.SetActive(true);
                }
                letters[i].setCurrentChildIndex(carretIndex);
                i++;
                for (; i < letters.Length; i++)
                {
                    letters[i].gameObject.SetActive(false);
                }

            }

            ArrangeLetters();
        }
        /// <summary>
        /// Hides whichever slot currently shows the caret. The next RenderWord that has room for a
        /// caret shows it again.
        /// </summary>
        public void DisableCarret()
        {
            for (int i = 0; i < letters.Length; i++)
            {
                ObjectSequence seq = letters[i];
                if (seq.CurrentChildIndex == carretIndex)
                {
                    seq.gameObject.SetActive(false);
                }
            }
        }
        private void ArrangeLetters()
        {
            // Each slot starts where the previous one ended. The caret advances by carretWidth,
            // and a letter advances by its sprite's width plus padding.
            float start = transform.position.x;
            for (int i = 0; i < letters.Length; i++)
            {
                ObjectSequence seq = letters[i];
                seq.transform.setX(start);
                if (seq.CurrentChildIndex == carretIndex)
                {
                    start += carretWidth;
                }
                else
                {
                    start += seq.GetCurrentSavedComponent<SpriteRenderer>().size.x + padding;
                }
            }
        }

        public void Update()
        {
            if (oldWord != word)
            {
                oldWord = word;
                RenderWord(word);
            }
            ArrangeLetters();
        }

    }
}
