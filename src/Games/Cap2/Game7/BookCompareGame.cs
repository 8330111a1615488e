/*
 * Runs a number-comparison round. Two book displays show three-digit numbers, and the player
 * clicks one of three sign buttons, whose order in buttons matches opOrder ("<", "=", ">"). Start
 * registers the sounds, the comparison delegates and the click handlers, shuffles the questions
 * array of signs, and asks the first question. AskQuestion resets the buttons, takes the next
 * sign, builds a number pair that satisfies it and counts the question. A correct click locks
 * input and animates the button onto answerSign; when the stars effect finishes, the buttons are
 * hidden and AskQuestion runs again, which calls die() once every entry of questions has been
 * used.
 */
using DG.Tweening;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Games.Cap2.Game7
{
    public class BookCompareGame : Clasa2MainGameScript<string>
    {
        public ParticleSystemCleaner starsFX;
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        /// <summary>
        /// Each entry is the correct sign for one round, so the array's length sets how many rounds
        /// are played. Start shuffles it.
        /// </summary>
        public string[] questions = new string[] { "<", "<", "<", "<", ">", ">", ">", "=", "=", "=", "=", ">" };
        public ObjectSequence[] buttons;
        public ObjectSequenceNumberDisplay[] books;
        public ObjectSequence answerSign;

        /// <summary>
        /// Index of the next entry in questions; AskQuestion increments it only after reading
        /// questions[asked].
        /// </summary>
        [ReadOnly]
        public int asked;

        private Randomizer firstTermRandom;

        /// <summary>
        /// Set by AskQuestion and cleared on a correct click, so clicks made during the success
        /// animation are ignored.
        /// </summary>
        private bool canClick;

        private delegate bool operation(int nr1, int nr2);
        private string currentOp;
        private Dictionary<string, operation> ops = new Dictionary<string, operation>();
        /// <summary>
        /// Maps a button's position in buttons to its sign, and maps the correct sign to
        /// answerSign's child index.
        /// </summary>
        private string[] opOrder = new string[] { "<", "=", ">" };

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;

        private Vector3[] buttonsInitialPositions;

        private void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            ops.Add("<", delegate (int a, int b) { return a < b; });
            ops.Add("=", delegate (int a, int b) { return a == b; });
            ops.Add(">", delegate (int a, int b) { return a > b; });

            // Each button gets a child index drawn from a randomizer over the first button's
            // children, so every button needs at least that many children.
            var rnd = new Randomizer(buttons[0].children, false);
            buttonsInitialPositions = new Vector3[] { buttons[0].transform.position, buttons[1].transform.position, buttons[2].transform.position };
            foreach (var b in buttons)
            {
                b.setCurrentChildIndex(rnd.getRandom(false));
                b.gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += doAnswerClick;
            }

            ArrayUtils.randomize(ref questions);

            firstTermRandom = new Randomizer(200, 900, false);

            AskQuestion();
        }

        private void doAnswerClick(ObjectSequence target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_UP && canClick)
            {
                // The button's position in buttons selects its sign; for example, a click on
                // buttons[2] means ">".
                var opIndx = Array.IndexOf(buttons, target);
                string selectedOp = opOrder[opIndx];

                if (selectedOp == currentOp)
                {
                    Debug.Log("good click!");
                    goodFXSoundClip.Play();
                    canClick = false;

                    // The correct button flies onto the sign. answerSign is shown and the stars
                    // are spawned only once the move completes, and the next question waits for
                    // the stars' done event.
                    target.transform.DOMove(answerSign.transform.position, 0.5f).OnComplete(() =>
                    {
                        var particle = Instantiate(starsFX, answerSign.transform.position, transform.rotation);
                        particle.ParticleSystemDone += BookCompareGame_ParticleSystemDone;

                        answerSign.gameObject.SetActive(true);
                    });

                    // The other buttons fade out; AskQuestion restores their alpha to 1 at the
                    // start of the next round.
                    foreach(var button in buttons)
                    {
                        if(button != target)
                        {
                            foreach (SpriteRenderer sprite in button.GetComponentsInChildren<SpriteRenderer>(true))
                            {
                                sprite.DOFade(0.0f, 0.75f);
                            }
                        }
                    }

                    target.transform.DOScale(0.5f, 0.5f);
                    
                    target.CurrentChild.GetComponent<SpriteRenderer>().DOFade(0.0f, 0.75f);
                    RegisterAnswer(true, selectedOp);
                }
                else
                {
                    // A wrong sign counts only the first time it is clicked in a round, so
                    // repeated clicks add no further wrong answers, shakes or grayscale
                    // components.
                    if(IsUniqueBadAnswer(selectedOp))
                    {
                        target.transform.DOShakePosition(0.5f, 1f, 10);
                        target.CurrentChild.gameObject.AddComponent<_2dxFX_GrayScale>();
                        RegisterAnswer(false,selectedOp);

                        Debug.Log("bad click");
                        badFXSoundClip.Play();
                    }
                }
            }
        }

        private void BookCompareGame_ParticleSystemDone(ParticleSystemEvent target)
        {
            for (int i = 0; i < buttons.Length; i++)
                buttons[i].gameObject.SetActive(false);

            AskQuestion();
        }

        private void AskQuestion()
        {
            if(asked >= questions.Length)
            {
                Debug.Log("end game");
                die();
                return;
            }
            //prerequisitions
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].gameObject.SetActive(true);
                // Undoes the previous round's move, half scale, grayscale and fades, so every
                // button starts the round in its initial state.
                buttons[i].transform.position = buttonsInitialPositions[i];
                buttons[i].transform.localScale = Vector3.one;
                foreach(var sprite in buttons[i].GetComponentsInChildren<SpriteRenderer>(true))
                {
                    if(sprite.gameObject.GetComponent<_2dxFX_GrayScale>())
                        Destroy(sprite.gameObject.GetComponent<_2dxFX_GrayScale>());
                    var color = sprite.color;
                    color.a = 1.0f;
                    sprite.color = color;
                }
            }
            answerSign.gameObject.SetActive(false);
            currentOp = questions[asked];

            //generating
            var nr1 = firstTermRandom.getRandom(false);
            // For "<" and ">" the second number is redrawn until it lies within 99 of the first
            // and the sign holds. For example, with 450 and ">" only 351 to 449 are accepted.
            var rnd = new Randomizer(100, 999, false);
            var nr2 = -1;

            // For "=" the second number is simply a copy of the first.
            if (currentOp != "=")
            {
                bool done = false;
                while (!done)
                {
                    done = true;
                    nr2 = rnd.getRandom(true);
                    //adjancy check
                    if (Mathf.Abs(nr1 - nr2) > 99)
                        done = false;
                    //solution check
                    if (!ops[currentOp](nr1, nr2))
                        done = false;
                }
            }
            else
                nr2 = nr1;
            // Selects the correct sign on answerSign, which stays hidden until a correct click.
            answerSign.setCurrentChildIndex(Array.IndexOf(opOrder, currentOp));

            //setting
            books[0].setNumber(nr1);
            books[1].setNumber(nr2);

            canClick = true;
            // asked moves on only after questions[asked] is read, so the end check at the top
            // compares the number of rounds already started.
            asked++;
            RegisterQuestion(false);
            Debug.Log(currentOp);
        }
    }
}
