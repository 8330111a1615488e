/*
 * Runs a series of arithmetic questions. Each round shows two terms and an operator from calcGen,
 * and the player types the result on an on-screen keyboard and presses a check button. Typed
 * digits build resultTerm from the units up, with one blinker per digit slot marking where the
 * next key goes. A correct answer moves the snail along x and asks the next question; after the
 * fourth question the camera pans and the generator is reconfigured with both trecere flags set.
 * canType gates typing and checking, and play ends after toAsk questions.
 */
using Games.Cap1.Game1;
using MathUtil;
using UnityEngine;
using DG.Tweening;

using EduUtils;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;


namespace Games.Cap1.Game3
{
    public class SnailCalcGame : Clasa2MainGameScript<int>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public SimpleCalcGenerator calcGen;
        public ObjectSequence opSequence;
        public ObjectSequenceNumberDisplay firstTerm;
        public ObjectSequenceNumberDisplay secondTerm;

        public ObjectSequenceNumberDisplay resultTerm;
        public MathKeyboard keyboard;

        public Blinker[] numberBlinker;

        public GameObject snail;

        public int toAsk;

        /// <summary>
        /// Number of digits typed so far, which is also the place value the next digit goes to: 0
        /// for units, 1 for tens.
        /// </summary>
        private int currentTypingPosition;

        public bool canType;

        /// <summary>
        /// Set after the camera pan; from then on each snail step is 4.14 units instead of 5.52.
        /// </summary>
        private bool transitionDone;

        [ReadOnly] public int asked = 0;

        public GameObject checkButton;
        
        private SimpleCalc currentQuestion;
        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;

        private void Start()
        {
            SoundManager.reset();

            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            calcGen.Configure();
            keyboard.MathKeyPressed += Keyboard_MathKeyPressed;
            AskQuestion();
            checkButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += doCheckClick;
        }

        private void doCheckClick(GameObject target, MouseEventType type)
        {
            if (type != MouseEventType.MOUSE_DOWN) return;

            if (!canType) return;

            if (currentQuestion.getResult() == resultTerm.currentNumber)
            {
                Debug.Log("Good answer!");
                goodFXSoundClip.Play();
                // All blinkers stop and show full colour so that none keeps blinking during the
                // animation.
                foreach (Blinker blinker in numberBlinker)
                {
                    blinker.blink = false;
                    blinker.blinkerRenderer.color = blinker.fullColor;
                }

                RegisterAnswer(true, currentQuestion.getResult());
                canType = false;
                StartCoroutine(DoCorrectAnim());
            }
            else if (IsUniqueBadAnswer(resultTerm.currentNumber))
            {
                // A wrong answer counts only when IsUniqueBadAnswer accepts it. It clears the
                // typed number and restarts typing at the units slot.
                RegisterAnswer(false, resultTerm.currentNumber);
                resultTerm.setNumber(0);
                resultTerm.gameObject.SetActive(false);
                currentTypingPosition = 0;
                Debug.Log("Bad answer!");
                badFXSoundClip.Play();
            }
        }

        private System.Collections.IEnumerator DoCorrectAnim()
        {
            // asked is raised when a question is asked, so this runs after the fourth question is
            // answered correctly.
            if (asked == 4)
            {
                EDUCam.Instance.gameObject.transform.DOMoveX(19.2f, 2.5f)
                      .SetEase(Ease.Linear);

                yield return new WaitForSeconds(2.5f);

                // After the pan, the generator gets both flags set and is reconfigured before the
                // next question is generated.
                calcGen.canHaveTrecere = true;
                calcGen.mustHaveTrecere = true;

                calcGen.Configure();

                transitionDone = true;
            }
            snail.transform.DOMoveX(snail.transform.position.x + (transitionDone ? 4.14f : 5.52f), 1.0f)
                .SetEase(Ease.Linear);

            yield return new WaitForSeconds(1.0f);

            AskQuestion();
        }

        private void Keyboard_MathKeyPressed(MathKeyType keyType, int keyValue, GameObject key)
        {
            if (canType)
            {
                if (keyType == MathKeyType.NUMBER)
                {
                    if (currentTypingPosition < numberBlinker.Length)
                    {
                        // Each key fills the next higher place: typing 3 and then 5 adds 3 and
                        // then 5 × 10, which shows 53. Keys beyond the number of blinkers are
                        // ignored.
                        int digitValue = keyValue * (int) Mathf.Pow(10, currentTypingPosition);
                        resultTerm.setNumber(resultTerm.currentNumber + digitValue);
                        resultTerm.gameObject.SetActive(true);

                        numberBlinker[currentTypingPosition].blink = false;
                        numberBlinker[currentTypingPosition].blinkerRenderer.color = numberBlinker[currentTypingPosition].fullColor;

                        currentTypingPosition++;
                    }
                }
                else if (keyType == MathKeyType.BACKSPACE)
                {
                    if (currentTypingPosition > 0)
                    {
                        // Removes the most recently typed digit, which is the highest one. With 53
                        // at position 2 the divider is 10, and 53 % 10 leaves 3. At position 1 the
                        // divider is 1, which leaves 0, and the display is hidden.
                        int divider = (int) Mathf.Pow(10, currentTypingPosition - 1);
                        resultTerm.setNumber(resultTerm.currentNumber % divider);
                        currentTypingPosition--;

                        if (currentTypingPosition <= 0)
                        {
                            currentTypingPosition = 0;
                            resultTerm.setNumber(0);
                            resultTerm.gameObject.SetActive(false);
                        }

                        // Stops the blinker one slot past the new position, the one that was
                        // marking the next free slot; Update then makes the slot that is now free
                        // blink.
                        if (currentTypingPosition + 1 < numberBlinker.Length)
                        {
                            numberBlinker[currentTypingPosition + 1].blink = false;
                            numberBlinker[currentTypingPosition + 1].blinkerRenderer.color = numberBlinker[currentTypingPosition].fullColor;
                        }
                    }
                }
            }
        }

        private void Update()
        {
            if (canType)
            {
                if (currentTypingPosition < numberBlinker.Length)
                {
                    // Only turns blinking on; slots are turned off by typing, backspace or a
                    // correct answer.
                    numberBlinker[currentTypingPosition].blink = true;
                }
            }
        }

        private void AskQuestion()
        {
            if (asked >= toAsk)
            {
                Debug.Log("end game");
                die();
                return;
            }

            currentQuestion = calcGen.GenerateCalc(true);

            firstTerm.currentNumber = currentQuestion.FirstTerm;
            secondTerm.currentNumber = currentQuestion.SecondTerm;
            // Child 0 of opSequence shows addition, and child 1 shows any other operation.
            opSequence.setCurrentChildIndex(currentQuestion.operation == SimpleCalcGenerator.Operation.ADDITION ? 0 : 1);
            resultTerm.setNumber(0);
            resultTerm.gameObject.SetActive(false);
            // Each new question starts with an empty, hidden answer that is typed from the units
            // slot.
            currentTypingPosition = 0;

            Debug.Log(currentQuestion);

            canType = true;
            asked++;

            RegisterQuestion();
        }
    }
}
