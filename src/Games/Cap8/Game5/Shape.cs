/*
 * Tracks which parts of one clickable figure the player has selected and judges that selection
 * against a question chosen by index. Start hooks a click handler onto every part and copies each
 * QuestionDefinition's text into questions in the same order, so selectedQuestion indexes both
 * lists alike. Clicks toggle a part in selectedShapes and recolor it, but only while canClick is
 * set from outside. isGoodAnswer then compares the selection's size, and for some figures its
 * layout, with what the question text requires.
 */
using System.Collections.Generic;
using System.Linq;
using EduUtils.Events;
using UnityEngine;


namespace Games.Cap8.Game5
{
    /// <summary>
    /// Serializable so the list can be edited in the inspector; accepted is what SoseticaShapes
    /// reads to block a question for this figure.
    /// </summary>
    [System.Serializable]
    public class QuestionDefinition
    {
        public string question;

        public bool accepted;
    }

    public class Shape : MonoBehaviour
    {

        public GameObject[] clickableParts;
        public Color fullColor;
        public Color triggerColor;

        /// <summary>
        /// Parts in the order they were selected, which the adjacency check in isGoodAnswer relies
        /// on.
        /// </summary>
        public List<GameObject> selectedShapes;

        public List<QuestionDefinition> questionDefintions = new List<QuestionDefinition>();

        public string[] questions;
        public bool canClick;

        public int selectedQuestion { get; set; }

        public void Start()
        {
            foreach (GameObject part in clickableParts)
            {
                part.GetOrAddComponent<MouseEventSystem>().MouseEvent +=
                    OnPartClick;
            }

            selectedShapes = new List<GameObject>();

            // Sized from the definitions so that questions[i] always matches
            // questionDefintions[i].
            questions = new string[questionDefintions.Count];

            for (int i = 0; i < questions.Length; i++)
            {
                questions[i] = questionDefintions[i].question;
            }
        }

        /// <summary>
        /// Correct only when contiguous holds and the selection count equals expectedCount. Text
        /// that matches no case leaves expectedCount at 0, so only an empty selection passes.
        /// Example: "doua-sferturi" needs exactly 2 parts in any arrangement.
        /// </summary>
        public bool isGoodAnswer()
        {
            string question = questions[selectedQuestion];

            bool contiguous = true;

            int expectedCount = 0;


            switch (question)
            {
                case "1-2":
                case "o-doime":
                case "1-4":
                case "o-patrime":
                case "o-jumatate":
                case "un-sfert":
                    {
                        expectedCount = 1;

                        // For these three figures, contiguous starts false and turns true if any
                        // consecutive pair in selectedShapes shares a local x or y. Example: parts
                        // at (0,0) then (0,1) share x and pass; (0,0) then (1,1) do not.
                        if (question == "o-jumatate" &&
                            (name == "Cerc_in4" || name == "Dreptunghi_in4_patrate" || name == "Patrat_in4"))
                        {
                            contiguous = false;
                            expectedCount = 2;


                            for (int i = 0; i < selectedShapes.Count - 1; i++)
                            {
                                Transform current = selectedShapes[i].transform;
                                Transform next = selectedShapes[i + 1].transform;

                                if (next.localPosition.x == current.localPosition.x ||
                                    next.localPosition.y == current.localPosition.y)
                                {
                                    contiguous = true;
                                }
                            }
                        }

                        // Here the pair must be clickableParts 0 and 1 or clickableParts 2 and 3,
                        // so the inspector order of clickableParts matters.
                        if (question == "o-jumatate" && (name == "Dreptunghi_in4_orizontala"))
                        {
                            expectedCount = 2;
                            contiguous = false;

                            var columnshape1 = new GameObject[] { clickableParts[0], clickableParts[1] };
                            var columnshape2 = new GameObject[] { clickableParts[2], clickableParts[3] };

                            contiguous = columnshape1.All(part => selectedShapes.Contains(part))
                                         || columnshape2.All(part => selectedShapes.Contains(part));

                        }
                    }

                    break;

                case "2-4":
                case "doua-doimi":
                case "doua-jumatati":
                case "doua-sferturi":
                case "doua-patrimi":
                    expectedCount = 2;
                    break;

                case "patru-patrimi":
                case "patru-sferturi":
                    expectedCount = 4;
                    break;
            }


            return contiguous && selectedShapes.Count == expectedCount;
        }

        private void OnPartClick(GameObject target, MouseEventType type)
        {
            // A part that is already selected is removed and gets fullColor back; any other part
            // gets triggerColor and is appended.
            if (type == MouseEventType.CLICK && canClick)
            {
                if (selectedShapes.Contains(target))
                {
                    selectedShapes.Remove(target);

                    DoColor(true, target);

                    return;
                }

                DoColor(false, target);
                selectedShapes.Add(target);
            }
        }

        /// <summary>
        /// A part without a SpriteRenderer still toggles selection but is not recolored.
        /// </summary>
        private void DoColor(bool full, GameObject target)
        {
            SpriteRenderer spriteRenderer = target.GetComponent<SpriteRenderer>();

            if (spriteRenderer != null)
            {
                spriteRenderer.color = full ? fullColor : triggerColor;
            }
        }
    }
}
