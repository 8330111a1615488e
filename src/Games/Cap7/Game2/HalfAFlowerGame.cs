/*
 * Asks calculations from calcGen, shows their two terms and lets the player type the result, which
 * is checked when the check button is pressed. A right answer shows that many flowers in both
 * flower sequences, waits, then fades and asks again, or ends the game once asked reaches toAsk. A
 * wrong answer always clears the typed value, but is registered only when IsUniqueBadAnswer
 * accepts it.
 */
using Games.Cap7.Game2;
using EduUtils.Events;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using MathUtil;
using System.Collections;
using UnityEngine;

namespace Games.Cap7.Game2
{
    public class HalfAFlowerGame : Clasa2MainGameScript<int>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public ObjectSequenceNumberDisplay firstTerm, secondTerm;
        public MathNumberTyper resultTyper;
        public GameObject checkButton;
        public ObjectSequence flowers0,flowers1;
        public ParticleSystemCleaner goodEffectPrefab;
        public SimpleCalcGenerator calcGen;
        public ObjectSequence[] vases;
        public int toAsk = 7;

     
        [ReadOnly]
        public int asked;

        /// <summary>
        /// True only while a question is open; it is cleared on a right answer and set again in
        /// AskQuestion.
        /// </summary>
        bool canClick;
        SimpleCalc currentCalc;
        FadeScreen fScreen;

        EduUtils.Sound.SoundClip goodFXSoundClip;
        EduUtils.Sound.SoundClip badFXSoundClip;

        // Use this for initialization
        void Start()
        {
            EduUtils.Sound.SoundManager.reset();

            goodFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(badFXClip, "SFX");

            // Typing stays off until AskQuestion opens the first question.
            resultTyper.canType = false;

            // calcGen is configured before AskQuestion asks it for a calculation.
            calcGen.Configure();

            SetFlowerCount(1);

            checkButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += HalfAFlowerGame_MouseEvent;

            AskQuestion();

            // fScreen is read only in DoGoodAnim, which runs after a correct answer, so it exists
            // before its first use.
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");

        }

        
        private void HalfAFlowerGame_MouseEvent(GameObject target, MouseEventType type)
        {
            if(type == MouseEventType.MOUSE_DOWN && canClick)
            {
                // The typed value is compared with the result of the calculation set in
                // AskQuestion.
                int res = resultTyper.Value;

                if(res == currentCalc.getResult())
                {
                    canClick = false;
                    resultTyper.canType = false;

                    Debug.Log("good click");
                    goodFXSoundClip.Play();
                    RegisterAnswer(true, res);
                    StartCoroutine(DoGoodAnim(res));
                }
                else
                {
                    if (IsUniqueBadAnswer(res))
                    {
                        RegisterAnswer(false, res);
                        Debug.Log("Bad click!");
                        badFXSoundClip.Play();
                    }
                    
                    // The typed value is cleared after every wrong answer, whether or not it is
                    // registered.
                    resultTyper.Clear();
                }
            }
        }


        /// <summary>
        /// Shows the result's flowers for 2 s. The next question is asked after waiting
        /// FADE_IN_OUT_DURATION, not on a fade event.
        /// </summary>
        IEnumerator DoGoodAnim(int result)
        {
            var copy = Instantiate(goodEffectPrefab);

            SetFlowerCount(result);

            yield return new WaitForSeconds(2f);

            // asked is counted in AskQuestion, so this ends the game after the toAsk-th correct
            // answer.
            if(asked >= toAsk)
            {
                Debug.Log("end game");
                die();
            }
            else
            {
                fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
                yield return new WaitForSeconds(FADE_IN_OUT_DURATION);

                AskQuestion();
            }
        }


        void AskQuestion()
        {
            RegisterQuestion(false);

            currentCalc = calcGen.GenerateCalc(true);
            Debug.Log(currentCalc);

            firstTerm.setNumber(currentCalc.FirstTerm);
            secondTerm.setNumber(currentCalc.SecondTerm);
            // Flowers stay hidden until the result is answered.
            SetFlowerCount(0);

            canClick = true;
            resultTyper.canType = true;
            resultTyper.Clear();

            asked++;

            foreach (var vase in vases)
                vase.setRandomCurrentChildIndex();
        }

     
        /// <summary>
        /// A count of 0 hides both sequences; any other count n shows child n - 1 in both, e.g. a
        /// result of 4 shows child 3. Results must therefore stay within the sequences' child
        /// count.
        /// </summary>
        public void SetFlowerCount(int count)
        {
            if(count == 0)
            {
                flowers0.gameObject.SetActive(false);
                flowers1.gameObject.SetActive(false);
            }
            else
            {
                flowers0.gameObject.SetActive(true);
                flowers1.gameObject.SetActive(true);

                flowers0.setCurrentChildIndex(count - 1);
                flowers1.setCurrentChildIndex(count - 1);
            }

        }
    }
}
