/*
 * Runs a typed-answer arithmetic game that dresses an astronaut. Each question shows two terms and
 * a clothing picture; a correct answer fades the picture out while the matching piece fades in on
 * the current boy. Questions cycle through four clothing pictures per boy. After the fourth, a
 * fade brings a new random boy with his clothes hidden. The game ends when toAsk questions have
 * been answered correctly, so with 8 that covers two boys.
 */
using DG.Tweening;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using MathUtil;
using System.Collections;
using UnityEngine;

namespace Games.Cap6.Game4
{
    public class AstronautClothesGame : Clasa2MainGameScript<int>
    {
        [ReadOnly]
        public int toAsk = 8;

        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public SimpleCalcGenerator calcGen;
        public MathKeyboard keyboard;

        public ObjectSequenceNumberDisplay firstTerm;
        public ObjectSequenceNumberDisplay secondTerm;
        public MathNumberTyper resultTerm;
        public ObjectSequence cQuestion;

        public AstronautClothes clothesOnBoys;
        public GameObject[] boys;
        public GameObject checkButton;

        [ReadOnly]
        public int asked;
        public ParticleSystemCleaner goodEffectPrefab;

        private Randomizer boyRandom;

        /// <summary>
        /// Child index of cQuestion for the current question. It runs from 0 to 3, then returns to
        /// 0 with a new boy.
        /// </summary>
        private int clothesIndex = 0;
        private SimpleCalc currentCalc;
        /// <summary>
        /// False until AskQuestion runs, and false again while the good animation plays.
        /// </summary>
        private bool canClick = false;

        private FadeScreen fScreen;

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;

        private void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            boyRandom = new Randomizer(boys, false);

            ShowBoy();

            calcGen.Configure();
            checkButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += doCheckButtonClick;
            AskQuestion();
        }

        private void doCheckButtonClick(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_UP && canClick)
            {
                int result = resultTerm.Value;
                if (currentCalc.getResult() == result)
                {
                    canClick = false;
                    Debug.Log("Good click!");
                    goodFXSoundClip.Play();
                    RegisterAnswer(true, result);
                    StartCoroutine(DoGoodAnim());
                }
                else
                {
                    if (IsUniqueBadAnswer(result))
                    {
                        Debug.Log("End click!");
                        badFXSoundClip.Play();
                        RegisterAnswer(false, result);
                    }
                    // Cleared after every wrong answer, even a repeated one that is not recorded.
                    resultTerm.Clear();
                }
            }
        }

        private IEnumerator DoGoodAnim()
        {
            Color c = Color.white;
            c.a = 0;

            // The clothing name is the picture's name before the first underscore;
            // AstronautClothes matches it by prefix.
            string itemName = cQuestion.CurrentChild.name.Split('_')[0];
            // The helmet index comes from the randomizer's getLastBlock.
            GameObject clothes = clothesOnBoys.ShowItem(itemName, boyRandom.randomRule.getLastBlock());
            SpriteRenderer sp = clothes.GetComponent<SpriteRenderer>();

            // The piece starts fully transparent. Both fades take half a second: the picture fades
            // out while the piece fades in.
            sp.color = c;
            cQuestion.GetCurrentSavedComponent<SpriteRenderer>().DOColor(c, 1f / 2).SetEase(Ease.Linear);
            sp.DOColor(Color.white, 1f / 2).SetEase(Ease.Linear);

            yield return new WaitForSeconds(0.5f);
            Instantiate(goodEffectPrefab, clothes.transform.position, Quaternion.identity);
            // Leaves time for the effect to play before the fade or the end of the game.
            yield return new WaitForSeconds(2.5f);

            // AskQuestion has already counted this question, so with toAsk 8 the eighth correct
            // answer ends the game.
            if (asked < toAsk)
            {
                fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
                yield return new WaitForSeconds(FADE_IN_OUT_DURATION);

                // After the fourth item a new boy is drawn; ShowBoy also hides all clothes.
                if (clothesIndex == 3)
                {
                    clothesIndex = 0;
                    ShowBoy();
                }
                else
                    clothesIndex++;

                resultTerm.Clear();

                AskQuestion();
            }
            else
            {
                Debug.Log("end game!");
                die();
            }
        }

        private void ShowBoy()
        {
            foreach (GameObject g in boys)
                g.SetActive(false);

            boys[boyRandom.getRandom(false)].SetActive(true);
            clothesOnBoys.HideAll();
        }

        private void AskQuestion()
        {
            currentCalc = calcGen.GenerateCalc(true);
            Debug.Log(currentCalc);
            
            firstTerm.setNumber(currentCalc.FirstTerm);
            secondTerm.setNumber(currentCalc.SecondTerm);
            cQuestion.setCurrentChildIndex(clothesIndex);
            // Restores full opacity, since DoGoodAnim faded this sprite out.
            cQuestion.GetCurrentSavedComponent<SpriteRenderer>().color = Color.white;

            canClick = true;
            asked++;
            RegisterQuestion(false);
        }
    }
}
