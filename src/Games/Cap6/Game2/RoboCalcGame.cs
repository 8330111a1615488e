/*
 * Runs a typed-answer arithmetic game. Each question shows two terms, and the player types a
 * result and presses the check button. Correct answers fill up to three result displays while the
 * current robot advances its own sequence. After three answers, a fade swaps in a new random robot
 * and clears the displays. The game ends when toAsk questions have been answered correctly.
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

namespace Games.Cap6.Game2
{
    public class RoboCalcGame : Clasa2MainGameScript<int>
    {
        public int toAsk = 6;

        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public MathNumberTyper typer;
        public ObjectSequence robots;
        public GameObject checkButton;

        public SimpleCalcGenerator calcGen;
        public ObjectSequenceNumberDisplay firstTerm;
        public ObjectSequenceNumberDisplay secondTerm;

        public ObjectSequenceNumberDisplay[] storedResults;

        [ReadOnly]
        public bool canClick;
        [ReadOnly]
        public int asked;

        private Randomizer baseRoboRandom;

        private SimpleCalc currentCalc;
        /// <summary>
        /// Counts correct answers for the current robot. It indexes storedResults and the robot's
        /// inner sequence, and returns to 0 after reaching 3.
        /// </summary>
        private int currentAnswerIndex;

        private FadeScreen fScreen;

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;

        private void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            baseRoboRandom = new Randomizer(robots.children, false);
            robots.setCurrentChildIndex(baseRoboRandom.getRandom(false));

            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");

            calcGen.Configure();
            AskQuestion();
            checkButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += doCheckClick;
        }

        private void doCheckClick(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_UP && canClick)
            {
                int typed = typer.Value;

                if (typed == currentCalc.getResult())
                {
                    RegisterAnswer(true, typed);
                    Debug.Log("good click!");
                    goodFXSoundClip.Play();
                    // Stays false through the level-change coroutine until AskQuestion reopens
                    // input.
                    canClick = false;

                    storedResults[currentAnswerIndex].gameObject.SetActive(true);
                    storedResults[currentAnswerIndex].setNumber(typed);
                    currentAnswerIndex++;
                    // Shows the robot stage that matches the answers given, e.g. the second
                    // correct answer selects child 2.
                    robots.GetCurrentSavedComponent<ObjectSequence>().setCurrentChildIndex(currentAnswerIndex);

                    AskQuestion();
                }
                else
                {
                    if (IsUniqueBadAnswer(typed))
                    {
                        RegisterAnswer(false, typed);
                        Debug.Log("bad click!");
                        badFXSoundClip.Play();
                    }
                    // The typed value is cleared after every wrong answer, repeated or not.
                    typer.Clear();
                }
            }
        }

        private void AskQuestion()
        {
            // This check comes before the level change, so the final answer ends the game without
            // another fade. With toAsk 6, this happens on the sixth correct answer, even though
            // currentAnswerIndex is 3 then.
            if (asked >= toAsk)
            {
                Debug.Log("end game!");
                die();
                return;
            }

            if (currentAnswerIndex >= 3)
            {
                StartCoroutine(DoChangeLevelAnim());
                return;
            }

            typer.Clear();
            currentCalc = calcGen.GenerateCalc(true);
            firstTerm.setNumber(currentCalc.FirstTerm);
            secondTerm.setNumber(currentCalc.SecondTerm);
            typer.canType = true;

            Debug.Log(currentCalc);
            canClick = true;
            asked++;
            RegisterQuestion(false);
        }

        private IEnumerator DoChangeLevelAnim()
        {
            // Waits a second so the third stored result stays visible before the fade starts.
            yield return new WaitForSeconds(1);
            fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
            currentAnswerIndex = 0;
            yield return new WaitForSeconds(FADE_IN_OUT_DURATION);

            // The displays are hidden and a new robot is drawn only after waiting the full fade
            // duration.
            foreach (ObjectSequenceNumberDisplay s in storedResults)
                s.gameObject.SetActive(false);

            robots.setCurrentChildIndex(baseRoboRandom.getRandom(false));
            AskQuestion();
        }
    }
}
