/*
 * Runs a typed-answer round. AskQuestion shows the two terms of a generated calculation and resets
 * both snowmen, and the check button compares the typed value with the result. A correct answer
 * locks input, and DoGoodAnim flies half the result's worth of buttons onto each snowman, then
 * fades to the next question or ends the game once asked reaches toAsk. A wrong answer clears the
 * typer, and changes the face and registers only when IsUniqueBadAnswer returns true.
 */
using MathUtil;
using SimpleCalc = MathUtil.SimpleCalc;
using SimpleCalcGenerator = MathUtil.SimpleCalcGenerator;
using DG.Tweening;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using System;
using System.Collections;
using System.Collections.Generic;
using EduUtils.Sound;
using UnityEngine;

namespace Games.Cap5.Game3
{
	
    public class SnowManButtonGame : Clasa2MainGameScript<int>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public SimpleCalcGenerator calcGen;
        public MathNumberTyper typer;
        public GameObject checkButton;
        public ObjectSequenceNumberDisplay firstTerm;
        public ObjectSequenceNumberDisplay secondTerm;
        public ObjectSequence[] snowMan0Buttons;
        public ObjectSequence[] snowMan1Buttons;
        public ObjectSequence snowmanFace;
        public ObjectSequence[] buttonSequences;
        public ObjectResetter[] buttonResetters;
        public Transform buttonTarget;
        public int toAsk = 5;
        /// <summary>
        /// AskQuestion increments this at its end, so while a question is open it equals the number
        /// of questions shown so far, that one included.
        /// </summary>
        [ReadOnly]
        public int asked;
        private SimpleCalc currentCalc;
        private FadeScreen fScreen;
        public ParticleSystemCleaner goodEffectPrefab;

        /// <summary>
        /// Cleared on a correct answer and set again only by AskQuestion, so the check button does
        /// nothing while the reward animation runs.
        /// </summary>
        private bool canClick;
        
        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;

        private void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip);
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip);
            // Reversed once, before the first question, so the indices i and i + 10 in DoGoodAnim
            // refer to this reversed order.
            Array.Reverse(buttonSequences);
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            // Configure has to run before AskQuestion, which asks calcGen for the first
            // calculation.
            calcGen.Configure();
            AskQuestion();
            checkButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += CheckButtonClick;
        }

        private void CheckButtonClick(GameObject target, MouseEventType type)
        {
            // Only mouse-down counts, and only while a question is open.
            if (type == MouseEventType.MOUSE_DOWN && canClick)
            {
                if (typer.Value == currentCalc.getResult())
                {
                    RegisterAnswer(true, currentCalc.getResult());
                    Debug.Log("good click");
                    goodFXSoundClip.Play();
                    // Face child 1 is used for a correct answer, 2 for a wrong one and 0 for each
                    // new question.
                    snowmanFace.setCurrentChildIndex(1);
                    canClick = false;
                    typer.canType = false;
                    StartCoroutine(DoGoodAnim());
                }
                else
                {
                    // Whether or not the wrong value is registered, the typer is cleared so a new
                    // value can be typed.
                    if (IsUniqueBadAnswer(typer.Value))
                    {
                        RegisterAnswer(false, typer.Value);
                        snowmanFace.setCurrentChildIndex(2);
                        Debug.Log("Bad click");
                        badFXSoundClip.Play();
                    }
                    typer.Clear();
                }
            }
        }

        private IEnumerator DoGoodAnim()
        {
            // Runs result / 2 passes with integer division, and each pass places one button on
            // each snowman. For example, result 8 gives 4 passes, moving buttons 0–3 to
            // snowMan0Buttons[0–3] and buttons 10–13 to snowMan1Buttons[0–3]. Result 7 gives 3
            // passes. buttonSequences needs at least result / 2 + 10 entries.
            for (int i = 0; i < currentCalc.getResult()/2; i++)
            {
                // Each button first tweens toward buttonTarget, and 0.02 s later a second tween
                // toward its snowman slot is started on the same transform.
                buttonSequences[i].transform.DOMove(buttonTarget.position, 0.2f).SetEase(Ease.Linear);
                yield return new WaitForSeconds(0.02f);
                buttonSequences[i].transform.DOMove(snowMan0Buttons[i].transform.position, 0.5f).SetEase(Ease.Linear);
                yield return new WaitForSeconds(0.05f);
                buttonSequences[i+10].transform.DOMove(buttonTarget.position, 0.2f).SetEase(Ease.Linear);
                yield return new WaitForSeconds(0.02f);
                buttonSequences[i+10].transform.DOMove(snowMan1Buttons[i].transform.position, 0.5f).SetEase(Ease.Linear);
                yield return new WaitForSeconds(0.05f);
            }
            Instantiate(goodEffectPrefab);
            yield return new WaitForSeconds(2f);
            // Because asked already counts this question, the game ends right after the question
            // numbered toAsk is answered.
            if (asked < toAsk)
            {
                fScreen.FadeInOut(FADE_IN_OUT_DURATION);
                yield return new WaitForSeconds(FADE_IN_OUT_DURATION);
                AskQuestion();
            }
            else
            {
                Debug.Log("end game good!");
                die();
            }
        }

        private void AskQuestion()
        {
            snowmanFace.setCurrentChildIndex(0);
            RegisterQuestion(false);

            // Hides the button slots filled in the previous round. snowMan1Buttons is indexed with
            // snowMan0Buttons' length, so it needs at least as many entries.
            for (int i = 0; i < snowMan0Buttons.Length; i++)
            {
                snowMan0Buttons[i].gameObject.SetActive(false);
                snowMan1Buttons[i].gameObject.SetActive(false);
            }

            // Every loose button gets a random child before the resetters run their DoReset.
            foreach (var buttonSequence in buttonSequences)
            {
                buttonSequence.setRandomCurrentChildIndex();
            }
            foreach (var buttonResetter in buttonResetters)
            {
                buttonResetter.DoReset();
            }

            currentCalc = calcGen.GenerateCalc();
            
            firstTerm.setNumber(currentCalc.FirstTerm);
            secondTerm.setNumber(currentCalc.SecondTerm);
            
            // Reopens both clicking and typing, which a correct answer locked.
            canClick = true;
            typer.canType = true;
            Debug.Log(currentCalc);
            typer.Clear();
            asked++;
        }
        
    }
}
