/*
 * Runs rounds of an arithmetic question. Ask draws a calculation from calcGenerator, shows its
 * terms, hides the result, and spreads the correct result plus two decoys over the toys. A correct
 * toy click shows the result and spawns stars. When they finish, the toys and the calculation
 * tween backwards, and the game either ends after toAsk questions or configures the generator and
 * asks again. Wrong toys are grayed out and registered once each, and canClick blocks input from
 * the correct click until the next Ask.
 */
using DG.Tweening;
using DG.Tweening.Core;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.Visual;
using MathUtil;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Games.Cap4.Game2
{
    /// <summary>
    /// Description: The student picks the toy showing the result of the calculation.
    /// Objectives: Calculations with passing over ten.
    /// </summary>
    public class LoanToTensGame : Clasa2MainGameScript<int>
    {
        [Header("Sounds")]
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        [Header("Prefabs")]
        public ParticleSystemCleaner starsFX;

        [Header("Vars")]
        public GameObject[] toys;
        public SimpleCalcGenerator calcGenerator;
        public ObjectSequenceNumberDisplay firstTerm;
        public ObjectSequenceNumberDisplay secondTerm;
        public ObjectSequenceNumberDisplay resultTerm;
        public DOTweenAnimation calcTween;
        public DOTweenAnimation[] toysTweens;

        public int toAsk;
        [ReadOnly]
        public int asked;

        private SimpleCalc currentQuestion;

        private SoundClip goodFXSoundClip, badFXSoundClip;

        /// <summary>
        /// Toys already picked wrongly for this question; Ask rebuilds the list, so a toy counts as
        /// wrong at most once per question.
        /// </summary>
        private List<GameObject> clickedBoxes;

        /// <summary>
        /// False from a correct click until Ask runs again, so a question cannot be answered twice
        /// while the effects play.
        /// </summary>
        private bool canClick = true;

        public void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            foreach (GameObject toy in toys)
            {
                // Handlers are attached once; Ask reshuffles the toys array but keeps the same
                // objects.
                toy.AddComponent<MouseEventSystem>().MouseEvent += OnToyClick;
            }

            calcGenerator.Configure();
            Ask();
        }

        private void OnToyClick(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_UP && canClick)
            {
                // A toy is judged by the number its display shows; Ask's decoys differ from the
                // result by 10 and 20, so only the toy given the result matches.
                if (target.GetComponentInChildren<ObjectSequenceNumberDisplay>().currentNumber == currentQuestion.getResult())
                {
                    canClick = false;
                    Debug.Log("Good!");
                    goodFXSoundClip.Play();

                    // Reveals the result term that Ask hid.
                    resultTerm.gameObject.SetActive(true);

                    // Display particles
                    ParticleSystemCleaner stars = Instantiate(starsFX, resultTerm.transform.position, this.transform.rotation);
                    stars.ParticleSystemDone += LoanToTensGame_ParticleSystemDone;

                    // Register answer
                    RegisterAnswer(true, currentQuestion.getResult());
                }
                else
                {
                    // If we clicked this toy one time exit
                    if (clickedBoxes.Contains(target))
                    {
                        // A second click on the same wrong toy is ignored entirely.
                        return;
                    }
                    else
                    {
                        clickedBoxes.Add(target);
                    }

                    badFXSoundClip.Play();
                    Debug.Log("Bad");
                    foreach (SpriteRenderer spriteRenderer in target.GetComponentsInChildren<SpriteRenderer>())
                    {
                        // Grayscale marks the wrong toy; Ask removes these components for the next
                        // question.
                        spriteRenderer.gameObject.AddComponent<_2dxFX_GrayScale>();
                    }

                    RegisterAnswer(false, currentQuestion.getResult());
                }
            }

        }

        private void LoanToTensGame_ParticleSystemDone(ParticleSystemEvent target)
        {
            calcGenerator.Configure();
            StartCoroutine(DoShapesRewind());
        }

        private IEnumerator DoShapesRewind()
        {
            foreach (DOTweenAnimation tween in toysTweens)
            {
                // Converted to ABSAnimationComponent to reach its tween, whose delay is
                // re-randomized between 0.1 and 0.3 seconds before it plays backwards.
                ABSAnimationComponent abs = tween;
                abs.tween.SetDelay(Random.Range(0.1f, 0.3f));
                abs.DOPlayBackwards();
            }

            calcTween.DOPlayBackwards();

            bool tweensComplete = false;
            // Polls once per frame until no toy tween is playing; calcTween is started but not
            // waited for.
            while (!tweensComplete)
            {
                tweensComplete = true;
                foreach (DOTweenAnimation tween in toysTweens)
                {
                    if (tween.tween.IsPlaying())
                    {
                        tweensComplete = false;
                    }
                }
                yield return new WaitForEndOfFrame();
            }
            // One more frame passes after the toys finish before the next step.
            yield return new WaitForEndOfFrame();

            // Ask raises asked, so with toAsk 4 the fourth correct answer ends the game here.
            if (asked >= toAsk)
            {
                Debug.Log("Game done!");
                die();
                yield break;
            }

            // Only questions after the first get both flags forced to true; the first question,
            // asked from Start, uses whatever values the generator already holds.
            calcGenerator.canHaveTrecere = true;
            calcGenerator.mustHaveTrecere = true;
            calcGenerator.Configure();
            Ask();
        }


        public void Ask()
        {
            currentQuestion = calcGenerator.GenerateCalc(true);

            firstTerm.currentNumber = currentQuestion.FirstTerm;
            secondTerm.currentNumber = currentQuestion.SecondTerm;
            resultTerm.currentNumber = currentQuestion.getResult();
            resultTerm.gameObject.SetActive(false);

            RegisterQuestion();

            // results holds the answer, the answer plus or minus 10, and the answer plus or minus
            // 20. For a result of 14, an offset of -10 gives 4; then keeping -10 gives -6, or
            // flipping it gives 34, so decoys can be negative.
            int offset = 10;
            offset = Random.value >= 0.5f ? offset : offset * -1;

            int[] results = { currentQuestion.getResult(), currentQuestion.getResult() + offset, 0 };
            offset = Random.value >= 0.5f ? offset : offset * -1;
            results[2] = currentQuestion.getResult() + offset * 2;

            // Randomize numbers
            ArrayUtils.randomize(ref results);
            // Both arrays are shuffled. toys must have no more than three entries, since each toy
            // takes the results entry at its own index.
            ArrayUtils.randomize(ref toys);

            // Assigning stuff
            for (int toyCounter = 0; toyCounter < toys.Length; toyCounter++)
            {
                toys[toyCounter].GetComponentInChildren<ObjectSequenceNumberDisplay>().currentNumber = results[toyCounter];
                foreach (SpriteRenderer spriteRenderer in toys[toyCounter].GetComponentsInChildren<SpriteRenderer>())
                {
                    // Clears grayscale left on toys picked wrongly in the previous question.
                    if (spriteRenderer.gameObject.GetComponent<_2dxFX_GrayScale>())
                    {
                        Destroy(spriteRenderer.gameObject.GetComponent<_2dxFX_GrayScale>());
                    }
                }
            }

            foreach (DOTweenAnimation tween in toysTweens)
            {
                ABSAnimationComponent abs = tween;
                abs.tween.SetDelay(Random.Range(0.1f, 0.3f));
                // Rewinding first makes the entry animation replay from its start for each
                // question.
                abs.DORewind();
                abs.DOPlayForward();
            }

            calcTween.DORewind();
            calcTween.DOPlayForward();

            Debug.Log("Asked calc: " + currentQuestion);

            // Counts questions shown, including the one now on screen.
            asked++;
            canClick = true;

            // Reset clicked toys
            clickedBoxes = new List<GameObject>();
        }
    }
}
