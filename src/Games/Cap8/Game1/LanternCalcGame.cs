/*
 * Runs a lantern quiz of toAsk questions spread over several LanternCalc panels. Start registers
 * the sounds, builds a shuffled questionOrder of panel indexes, hooks every panel's LanternClick
 * and records each lantern's starting state, then asks the first question. Each question activates
 * one panel with a new calculation. A right click locks input, fades the other lanterns, flies the
 * chosen one upward and then fades to the next question or ends the game. Wrong clicks are
 * registered once per distinct value.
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
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Games.Cap8.Game1
{
    public class LanternCalcGame : Clasa2MainGameScript<int>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public LanternCalc[] calcs;
        public SimpleCalcGenerator calcGen;
        [ReadOnly]
        public int asked;
        public List<int> questionOrder;
        private SimpleCalc currentCalc;
        public int toAsk = 7;
        bool canClick;
        float correctAnswer = float.NegativeInfinity;
        private FadeScreen fScreen;
        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;
        bool isFirstQuestion = true;
        public Ease flyEase;
        // Use this for initialization
        void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
            calcGen.Configure();
            questionOrder = new List<int>();
            // Pairs of 0 and 1 are added until the list holds at least toAsk entries. With toAsk 7
            // that gives 8 entries, four of each; after the shuffle the last one is trimmed, so
            // one panel gets four questions and the other three. Only indexes 0 and 1 are used, so
            // calcs needs at least two panels.
            while (questionOrder.Count < toAsk)
            {
                questionOrder.Add(0);
                questionOrder.Add(1);
            }
            ArrayUtils.randomizeList(ref questionOrder);
            while (questionOrder.Count > toAsk)
            {
                questionOrder.RemoveAt(questionOrder.Count - 1);
            }
            foreach (LanternCalc calc in calcs)
            {
                calc.LanternClick += lanternClick;
                foreach (Lantern lant in calc.options)
                {
                    // This runs before any question moves a lantern. LanternCalc.Reset later calls
                    // DoReset on the same resetter.
                    lant.reseter.GetOriginal();
                }
            }
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            AskQuestion();
        }

        void lanternClick(Lantern targetLantern)
        {
            if (canClick)
            {
                // correctAnswer is a float holding the int returned by setCalc, so the comparison
                // with the displayed int is exact.
                if (targetLantern.number.currentNumber == correctAnswer)
                {
                    // Input is locked at once so that clicks during the animation are ignored
                    // until AskQuestion opens it again.
                    canClick = false;
                    RegisterAnswer(true, targetLantern.number.currentNumber);
                    Debug.Log("Good click!");
                    goodFXSoundClip.Play();
                    StartCoroutine(DoGoodAnim(targetLantern));
                }
                else
                {
                    // IsUniqueBadAnswer keeps a repeated wrong value from being registered or
                    // sounded twice.
                    if (IsUniqueBadAnswer(targetLantern.number.currentNumber))
                    {
                        RegisterAnswer(false, targetLantern.number.currentNumber);
                        Debug.Log("Bad click!");
                        badFXSoundClip.Play();
                    }
                }
            }

        }

        IEnumerator DoGoodAnim(Lantern target)
        {
            Color invisible = Color.white;
            invisible.a = 0;
            // The chosen lantern's effect amount tweens to 0 over 0.5 s while every other lantern
            // in every panel fades to transparent white.
            DOTween.To(() => target.effect._EffectAmount, val => target.effect._EffectAmount = val, 0.0f, 0.5f).SetEase(Ease.Linear);
            foreach (LanternCalc calc in calcs)
            {
                foreach (Lantern lant in calc.options)
                {
                    if (target != lant)
                    {
                        DOTween.To(() => lant.sRenderer.color, val => lant.sRenderer.SetColorWithChildren(val), invisible, 0.5f).SetEase(Ease.Linear);
                    }
                }
            }
            yield return new WaitForSeconds(0.5f);
            // The flight to y 9.18 lasts 3 s, but the next step starts 2.5 s later, while the
            // lantern is still moving.
            target.transform.DOMoveY(9.18f, 3).SetEase(flyEase);
            yield return new WaitForSeconds(2.5f);
            // AskQuestion has already incremented asked, so after the seventh of seven questions
            // asked equals toAsk and the game ends.
            if (asked < toAsk)
            {
                fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
                // AskQuestion runs FADE_IN_OUT_DURATION seconds after the fade starts.
                yield return new WaitForSeconds(FADE_IN_OUT_DURATION);
                AskQuestion();
            }
            else
            {
                // The still-running flight tween is killed before die().
                target.transform.DOKill();
                Debug.Log("end game");
                die();
            }
        }

        void AskQuestion()
        {
            // The first question skips this. Later questions restore every lantern, hide every
            // panel, and make every lantern opaque white again after the fades in DoGoodAnim.
            if (!isFirstQuestion)
            {
                foreach (LanternCalc calc in calcs)
                {
                    calc.Reset();
                    calc.gameObject.SetActive(false);
                    foreach(Lantern lant in calc.options)
                    {
                        lant.sRenderer.SetColorWithChildren(new Color(1,1,1,1));
                    }
                }
            }
            isFirstQuestion = false;
            currentCalc = calcGen.GenerateCalc(true);
            Debug.Log(currentCalc);
            // questionOrder[asked] picks the panel. Because asked is incremented afterward, the
            // index runs from 0 to toAsk - 1.
            correctAnswer = calcs[questionOrder[asked]].setCalc(currentCalc, calcGen);
            calcs[questionOrder[asked]].gameObject.SetActive(true);
            canClick = true;
            asked++;
            RegisterQuestion(false);
        }
    }
}
