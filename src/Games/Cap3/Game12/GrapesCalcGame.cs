/*
 * Runs a series of addition questions where the answer is typed one digit at a time on an
 * on-screen keyboard and confirmed with a check button. Typed digits build resultTerm from the
 * units upward, each revealed by fading its slot in, while Update keeps the Blinker of the next
 * slot blinking. A correct answer plays stars; when they finish, the typed digits are hidden, the
 * generator is reconfigured and a fade-in-out brings in the next sum. A wrong answer clears the
 * entry and keeps the same sum, so asked, which counts sums shown, advances only after correct
 * answers.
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


namespace Games.Cap3.Game12
{

    public class GrapesCalcGame : Clasa2MainGameScript<int>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public AudioClip clickFXClip;


        public GameObject checkButton;
        public ParticleSystemCleaner starsFX;

        public ObjectSequence[] keysSequence;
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
        /// <summary>
        /// Count of digits typed so far; it also gives the power of ten for the next digit, the
        /// blinker index Update blinks and the limit that stops further digits.
        /// </summary>
        private int currentTypingPosition = 0;

        private SimpleCalc currentQuestion;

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

            // The fade screen starts invisible. Its VISIBLE event swaps in the next sum
            // while the screen is covered.
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            fScreen.FadeEvent += FScreen_FadeEvent;

            keyboard.MathKeyPressed += Keyboard_MathKeyPressed;

            checkButton.AddComponent<MouseEventSystem>().MouseEvent += DoCalcCheck;

            calcGenerator.Configure();
            CreateCalc();
        }

        private void DoCalcCheck(GameObject target, MouseEventType type)
        {
            // Clicks are ignored while canType is false, which covers the time from a correct
            // answer until the next sum is built.
            if(type == MouseEventType.CLICK && canType)
            {
                if(currentQuestion.getResult() == resultTerm.currentNumber)
                {
                    // stop blinking, get full color
                    foreach(Blinker blinker in numberBlinker)
                    {
                        blinker.blink = false;
                        blinker.blinkerRenderer.color = blinker.fullColor;
                    }
                  
                    // stars
                    goodFXSoundClip.Play();  
                    RegisterAnswer(true, currentQuestion.getResult());
                    canType = false;
                    ParticleSystemCleaner starSystem = Instantiate(starsFX, Vector3.zero, transform.rotation);
                    starSystem.ParticleSystemDone += GrapesCalcGame_ParticleSystemDone;
                }
                else
                {
                    // Zeroes the alpha of every digit sprite, inactive ones included, so the next
                    // attempt starts with all slots hidden.
                    ResetResult();

                    resultTerm.setNumber(0);
                    resultTerm.gameObject.SetActive(false);
                    currentTypingPosition = 0;
                    RegisterAnswer(false, currentQuestion.getResult());
                    SoundManager.getInstance().StopAll();
                    badFXSoundClip.Play();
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
                CreateCalc();
            }
            // CreateCalc has already set canType when the sum was built; this sets it again once
            // the screen is uncovered.
            if(state == FadeState.INVISIBLE)
            {
                canType = true;
            }
        }


        private void Keyboard_MathKeyPressed(MathKeyType keyType, int keyValue, GameObject key)
        {
            if (canType)
            {
                clickFXSoundClip.Play();
                // A digit key adds nothing once every slot is filled.
                if (keyType == MathKeyType.NUMBER && currentTypingPosition < resultTerm.numbers.Length)
                {
                    resultTerm.gameObject.SetActive(true);
                    // The first digit is units, the second tens and the third hundreds: typing 5,
                    // 2, 1 gives 5 + 20 + 100 = 125. With three slots, a fourth digit is stopped
                    // by the check above, and no other cap applies.
                    int digitValue = keyValue * (int)Mathf.Pow(10, currentTypingPosition);

                    resultTerm.setNumber(resultTerm.currentNumber + digitValue);

                    // Position 0 maps to slot 2, 1 to slot 1 and 2 to slot 0, so the units digit
                    // fills the last slot and later digits fill leftwards.
                    int slotIndex = -1;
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

                    // A zero-duration DOFade sets the alpha to 1 at once, revealing only the slot
                    // just typed.
                    resultTerm.numbers[slotIndex].GetComponent<ObjectSequence>().CurrentChild.GetComponent<SpriteRenderer>().DOFade(1, 0f);

                    // The position stops advancing at numbers.Length.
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
                        // Removes the newest, highest-place digit. With 125 at position 3, tenPow
                        // is 100 and 125 % 100 = 25; then 25 % 10 = 5; then 5 % 1 = 0.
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

                        if (currentTypingPosition <= 0)
                        {
                            currentTypingPosition = 0;
                            resultTerm.setNumber(0);
                            resultTerm.gameObject.SetActive(false);
                        }

                        // Stops the blinker at the old position, the one Update was blinking;
                        // Update blinks the new position from the next frame.
                        if (currentTypingPosition + 1 < numberBlinker.Length)
                        {
                            numberBlinker[currentTypingPosition + 1].blink = false;
                            numberBlinker[currentTypingPosition + 1].blinkerRenderer.color = numberBlinker[currentTypingPosition].fullColor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides every digit slot by setting alpha 0 on all SpriteRenderers under each sequence,
        /// inactive children included, without changing the stored number.
        /// </summary>
        private void ResetResult()
        {
            foreach (ObjectSequence seq in resultTerm.numbers)
            {
                SpriteRenderer[] renderers = seq.GetComponentsInChildren<SpriteRenderer>(true);
                foreach (SpriteRenderer renderer in renderers)
                {
                    Color color = renderer.color;
                    color.a = 0;
                    renderer.color = color;
                }
            }
        }

        private void GrapesCalcGame_ParticleSystemDone(ParticleSystemEvent target)
        {
            // Because asked rises in CreateCalc, the game ends when the stars for the toAsk-th
            // correct answer finish, e.g. the fifth one with toAsk 5.
            if (asked >= toAsk)
            {
                Debug.Log("Game Done!");
                die();
                return;
            }

            ResetResult();

            calcGenerator.canHaveTrecere = true;
            calcGenerator.mustHaveTrecere = true;

            calcGenerator.Configure();
            fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
        }

        private void CreateCalc()
        {
            // Sets resultTerm to the true sum and then calls setNumber(0), so the display starts
            // at 0 and hidden; the digit keys then build on it by addition.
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
            // Re-enabled every frame, so the blinker at the current position keeps blinking until
            // typing moves past it or canType drops.
            if(canType && currentTypingPosition < numberBlinker.Length)
            {
                numberBlinker[currentTypingPosition].blink = true;
            }
        }

    }
}
