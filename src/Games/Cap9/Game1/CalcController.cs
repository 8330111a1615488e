/*
 * Builds a typed expression from MathKeyboard presses in a fixed row of ObjectSequence slots, one
 * symbol per slot. Each accepted non-delete key advances currentTermIndex and picks which child
 * the newly filled slot shows, while delete only moves the index back. Update derives two things
 * from that single index each frame while typing is allowed: which slots are visible and where the
 * blinker sits. Because of this the key handler never toggles slots itself. GetCalc reads the
 * expression back from the visible slots, and ClearCalc empties it.
 */
using EduUtils.Visual;
using MathUtil;
using UnityEngine;
using UnityEngine.Events;

namespace Games.Cap9.Game1
{
    public class CalcController : MonoBehaviour
    {
        public ObjectSequence[] terms;

        public Blinker blinker;
        public MathKeyboard keyboard;

        [SerializeField]
        private int currentTermIndex = -1;

        public bool canType;

        /// <summary>
        /// Child indices for the operator keys. NUMBER keys use keyValue itself as the child index,
        /// so each term's children must be ordered to match both.
        /// </summary>
        private const int ADD_INDEX = 10;
        private const int SUB_INDEX = 11;
        private const int MULT_INDEX = 12;
        private const int DIV_INDEX = 13;
        private const int EQ_INDEX = 14;


        /// <summary>
        /// Needs at least one term, because the blinker is parked on terms[0] after the reset.
        /// </summary>
        public void ClearCalc()
        {
            currentTermIndex = -1;
            foreach(ObjectSequence s in terms)
            {
                s.setCurrentChildIndex(0);
                s.gameObject.SetActive(false);
            }

            blinker.transform.position = terms[currentTermIndex + 1].transform.position;
        }

        public void HideBlinker()
        {
            blinker.gameObject.SetActive(false);
        }

        public void ShowBlinker()
        {
            blinker.gameObject.SetActive(true);
        }

        /// <summary>
        /// Joins the current child names of the active slots in array order. With slots showing
        /// children named 1, + and 2 it returns 1+2, and it returns an empty string when nothing is
        /// typed.
        /// </summary>
        public string GetCalc()
        {
            string calc = "";
            foreach (ObjectSequence term in terms)
            {
                if (term.gameObject.activeSelf)
                {
                    calc += term.CurrentChild.name + "";
                }
            }

            return calc;
        }

        /// <summary>
        /// Raised after each key that is handled while canType is true, including a delete with
        /// nothing to remove.
        /// </summary>
        public event UnityAction KeyClick;

        public void Start()
        {
            canType = true;
            keyboard.MathKeyPressed += Keyboard_MathKeyPressed;
        }

        private void Keyboard_MathKeyPressed(MathKeyType keyType, int keyValue, GameObject key)
        {

            if (canType)
            {
                // Once the last slot is full, as at index 4 of five terms, only delete is still
                // handled.
                if (currentTermIndex >= terms.Length - 1 && keyType != MathKeyType.DELETE)
                    return;

                if (keyType != MathKeyType.DELETE)
                {
                    if (!blinker.gameObject.activeSelf)
                    {
                        ShowBlinker();
                    }

                    // The index moves first so that the switch below writes into the newly taken
                    // slot.
                    currentTermIndex++;
                }


                switch (keyType)
                {
                    case MathKeyType.ADD:
                        terms[currentTermIndex].setCurrentChildIndex(ADD_INDEX);
                        break;
                    case MathKeyType.DIVIDE:
                        terms[currentTermIndex].setCurrentChildIndex(DIV_INDEX);
                        break;
                    case MathKeyType.MULTIPLY:
                        terms[currentTermIndex].setCurrentChildIndex(MULT_INDEX);
                        break;
                    case MathKeyType.SUBTRACT:
                        terms[currentTermIndex].setCurrentChildIndex(SUB_INDEX);
                        break;
                    case MathKeyType.EQUAL:
                        terms[currentTermIndex].setCurrentChildIndex(EQ_INDEX);
                        break;
                    case MathKeyType.NUMBER:
                        terms[currentTermIndex].setCurrentChildIndex(keyValue);
                        break;
                    case MathKeyType.DELETE:

                        // Delete only steps the index back and stops at -1. The slot keeps its
                        // child, and Update hides it.
                        if (currentTermIndex >= 0)
                        {
                            currentTermIndex--;
                        }
                        break;
                }

                if (KeyClick != null) KeyClick.Invoke();
            }
        }

        public void Update()
        {
            if (blinker && canType)
            {
                
                // The blinker marks the next empty slot. Once all slots are full it stops blinking
                // and stays where it was.
                if (currentTermIndex < terms.Length - 1)
                {
                    blinker.transform.position = terms[currentTermIndex + 1].transform.position;
                    blinker.blink = true;
                }
                else
                {
                    blinker.blink = false;
                }

                // Hide the Object Sequences that are bigger than the CurrentTermIndex
                // Show the rest
                for (int i = 0; i < terms.Length; i++)
                {
                    terms[i].gameObject.SetActive( i <= currentTermIndex) ;
                }
            }
        }

    }
}
