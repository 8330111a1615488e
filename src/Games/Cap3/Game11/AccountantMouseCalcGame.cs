/*
 * Runs a series of addition questions in which the child types the sum digit by digit on an
 * on-screen keyboard and then presses a check button. Start wires up sound, the fade screen, the
 * keyboard and the button, then builds the first sum. Typed digits accumulate into resultTerm
 * while a Blinker marks the next slot. A correct check plays stars; when they finish, the
 * generator is reconfigured and a fade covers the screen while the next sum is built. A wrong
 * check clears the entry and keeps the same sum, and canType gates all input.
 */
using DG.Tweening;
using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using MathUtil;
using UnityEngine;
using UnityEngine.UI;
using static DG.Tweening.DOTweenModuleSprite;

namespace Games.Cap3.Game11
{

    public class AccountantMouseCalcGame : Clasa2MainGameScript<int>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public AudioClip clickFXClip;
        public ParticleSystemCleaner starsFX;
        public GameObject checkButton;
        public Blinker[] numberBlinker;

        public SimpleCalcGenerator calcGenerator;
        public ObjectSequenceNumberDisplay firstTerm;
        public ObjectSequenceNumberDisplay secondTerm;
        public ObjectSequenceNumberDisplay resultTerm;
        public MathKeyboard keyboard;

        public int toAsk;
        [ReadOnly]
        public int asked = 0;
        public bool canType = false;
        private SimpleCalc currentQuestion;
        [SerializeField]
        private int currentTypingPosition = 0;

        private FadeScreen fScreen;

        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;
        SoundClip clickFXSoundClip;

        public void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
            clickFXSoundClip = SoundManager.getInstance().addSound(clickFXClip, "SFX");

            // FadeInOut later raises VISIBLE, where the next sum is built under cover, then
            // INVISIBLE, where typing is reopened.
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            fScreen.FadeEvent += FScreen_FadeEvent;

            keyboard.MathKeyPressed += Keyboard_MathKeyPressed;

            checkButton.AddComponent<MouseEventSystem>().MouseEvent += DoCalcCheck;

            calcGenerator.Configure();
            CreateCalc();
        }

        private void DoCalcCheck(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.CLICK && canType)
            {
                SoundManager.getInstance().CleanUp();
                // resultTerm.currentNumber holds the typed digits as a number, so the comparison
                // is numeric and an empty entry counts as 0.
                if (currentQuestion.getResult() == resultTerm.currentNumber)
                {
                    goodFXSoundClip.Play();
                    RegisterAnswer(true, currentQuestion.getResult());
                    canType = false;

                    ParticleSystemCleaner starSystem = Instantiate(starsFX, Vector3.zero, transform.rotation);
                    starSystem.ParticleSystemDone += AccountantMouseCalcGame_ParticleSystemDone;
                }
                else
                {
                    badFXSoundClip.Play();
                    resultTerm.setNumber(0);
                    resultTerm.gameObject.SetActive(false);
                    // With the position back at 0 and the blinkers cleared below, Update restarts
                    // blinking on the first slot and the same sum stays up for another try.
                    currentTypingPosition = 0;

                    SpriteRenderer[] renderers = resultTerm.GetComponentsInChildren<SpriteRenderer>(true);
                    foreach (SpriteRenderer renderer in renderers)
                    {
                        Color color = renderer.color;
                        color.a = 0;
                        renderer.color = color;
                    }

                    RegisterAnswer(false, currentQuestion.getResult());
                }
                // blink back
                foreach (Blinker blinker in numberBlinker)
                {
                    blinker.blink = false;
                    blinker.blinkerRenderer.color = blinker.fullColor;
                }
            }
        }

        private void FScreen_FadeEvent(FadeScreen target, FadeState state)
        {
            if (state == FadeState.VISIBLE)
            {
                SpriteRenderer[] renderers = resultTerm.GetComponentsInChildren<SpriteRenderer>(true);
                foreach (SpriteRenderer renderer in renderers)
                {
                    Color color = renderer.color;
                    color.a = 0;
                    renderer.color = color;
                }

                CreateCalc();
            }
            if (state == FadeState.INVISIBLE)
            {
                canType = true;
            }
        }


        private void Keyboard_MathKeyPressed(MathKeyType keyType, int keyValue, GameObject key)
        {
            if (canType)
            {
                clickFXSoundClip.Play();
                if (keyType == MathKeyType.NUMBER)
                {
                    resultTerm.gameObject.SetActive(true);
                    // Digits are entered from the units upward: typing 3 then 4 gives 3 + 4·10 =
                    // 43, not 34.
                    int digitValue = keyValue * (int)Mathf.Pow(10, currentTypingPosition);
                    // Keeps the typed value below 100, after the click sound has already played. A
                    // third nonzero digit is always dropped: 43 then 1 at position 2 gives 143. A
                    // 0 in that place still passes.
                    if(resultTerm.currentNumber + digitValue >= 100)
                    {
                        return;
                    }
                    resultTerm.setNumber(resultTerm.currentNumber + digitValue);

                    int slotIndex;
                    // Position 0 maps to slot 2, position 1 to slot 1 and anything higher to slot
                    // 0, so the units digit appears in the last slot of numbers.
                    if (currentTypingPosition == 0)
                    {
                        slotIndex = 2;
                    }
                    else if (currentTypingPosition == 1)
                    {
                        slotIndex = 1;
                    }
                    else
                    {
                        slotIndex = 0;
                    }

                    // A zero-duration DOFade sets the sprite shown by that slot to alpha 1 at
                    // once, revealing only the digit just typed.
                    resultTerm.numbers[slotIndex].GetComponent<ObjectSequence>().CurrentChild.GetComponent<SpriteRenderer>().DOFade(1, 0f);
                   

                    // Advancing stops the current blinker and restores its full colour; Update
                    // then starts blinking at the new position.
                    if (currentTypingPosition < resultTerm.numbers.Length)
                    {
                        numberBlinker[currentTypingPosition].blink = false;
                        numberBlinker[currentTypingPosition].blinkerRenderer.color = numberBlinker[currentTypingPosition].fullColor;
                        currentTypingPosition++;
                    }
                    
                }
                else if (keyType == MathKeyType.DELETE)
                {
                    if (currentTypingPosition > 0)
                    {
                        // Removes the newest, highest-place digit. With 43 at position 2, tenPow
                        // is 10 and 43 % 10 = 3. At position 1, tenPow is 1 and any value % 1 is
                        // 0.
                        int tenPow = (int)Mathf.Pow(10, currentTypingPosition - 1);
                        resultTerm.setNumber(resultTerm.currentNumber % tenPow);

                        currentTypingPosition--;


                        int slotIndex;
                        if (currentTypingPosition == 0)
                        {
                            slotIndex = 2;
                        }
                        else if (currentTypingPosition == 1)
                        {
                            slotIndex = 1;
                        }
                        else
                        {
                            slotIndex = 0;
                        }
                        resultTerm.numbers[slotIndex].GetComponent<ObjectSequence>().CurrentChild.GetComponent<SpriteRenderer>().DOFade(0, 0f);

                        // Once no digits remain, the display is zeroed and hidden, matching its
                        // state when a sum is first shown.
                        if (currentTypingPosition <= 0)
                        {
                            currentTypingPosition = 0;
                            resultTerm.setNumber(0);
                            resultTerm.gameObject.SetActive(false);
                        }

                        // Stops the blinker one past the new position, which is the one Update was
                        // blinking before the delete; its colour is taken from the blinker at the
                        // new position.
                        if (currentTypingPosition + 1 < numberBlinker.Length)
                        {
                            numberBlinker[currentTypingPosition + 1].blink = false;
                            numberBlinker[currentTypingPosition + 1].blinkerRenderer.color = numberBlinker[currentTypingPosition].fullColor;
                        }
                    }
                }
            }
        }

        private void AccountantMouseCalcGame_ParticleSystemDone(ParticleSystemEvent target)
        {
            // asked rises when each sum is created and wrong answers keep the same sum, so with
            // toAsk 5 the game ends when the stars of the fifth correct answer finish.
            if (asked >= toAsk)
            {
                Debug.Log("Game Done!");
                die();
                return;
            }

            // Every sum after the first is generated with trecere required; Configure runs before
            // the fade brings in the next sum.
            calcGenerator.canHaveTrecere = true;
            calcGenerator.mustHaveTrecere = true;

            calcGenerator.Configure();
            fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
        }

        /// <summary>
        /// Called at start and under the covering fade. It loads the new terms, leaves the result
        /// display at 0 and hidden, and reopens typing.
        /// </summary>
        private void CreateCalc()
        {
            currentQuestion = calcGenerator.GenerateCalc(true);
            firstTerm.currentNumber = currentQuestion.FirstTerm;
            secondTerm.currentNumber = currentQuestion.SecondTerm;
            resultTerm.currentNumber = currentQuestion.getResult();
            resultTerm.gameObject.SetActive(false);
            resultTerm.setNumber(0);
            resultTerm.gameObject.SetActive(false);

            currentTypingPosition = 0;
            canType = true;
            asked++;
            RegisterQuestion(false);
            Debug.Log(currentQuestion);
        }

        public void Update()
        {
            // Runs every frame, so blink is reasserted on the current slot whenever other code
            // switches it off; once the position reaches numberBlinker.Length, no blinker is
            // started.
            if (canType && currentTypingPosition < numberBlinker.Length)
            {
                numberBlinker[currentTypingPosition].blink = true;
            }
        }

    }
}
