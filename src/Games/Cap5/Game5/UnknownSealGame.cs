/*
 * Lays out a calculation on calc balls with one term hidden, and the player picks the missing term
 * from the answer balls. AskQuestion resets the balls, generates the calculation, chooses which
 * term to hide and fills the answer balls with that value and nearby distractors. A correct click
 * runs DoGoodAnim. The ball flies into the gap, the calculation fades, and the ball travels to the
 * seal and bounces. Then the next question comes after a fade, or the game ends once asked reaches
 * toAsk.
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
using UnityEngine;
using EduUtils.Sound;
using Random = UnityEngine.Random;

namespace Games.Cap5.Game5
{   
    public class UnknownSealGame : Clasa2MainGameScript<int>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public SealBall[] answerVariants;
        public SealBall[] calcBalls;
        public SealBall firstTerm;
        public SealBall secondTerm;
        public SealBall resultTerm;
        public ObjectSequence seal;
        public SimpleCalcGenerator calcGen;
        public int toAsk = 7;
        [ReadOnly]
        public int asked = 0;
        /// <summary>
        /// When true, the term that is hidden is chosen so it is not a first term showing 4; see
        /// AskQuestion.
        /// </summary>
        public bool forceNotFour = true;

        private FadeScreen fScreen;
        /// <summary>
        /// Gives the durations of the flight to the seal and of the bounce from the two positions
        /// passed in.
        /// </summary>
        private TimeCalculator tCalc = new TimeCalculator(7.5f);
        private SimpleCalc currentCalc;
        /// <summary>
        /// The term ball whose digits are hidden. Its display still holds the answer, which the
        /// click check reads.
        /// </summary>
        private SealBall unknownBall;
        private bool canClick = false;
        
        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;

        private void Start()
        {       
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip);
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip);
            calcGen.Configure();
            // fScreen is created after the first question is asked; it is only needed when a
            // correct answer's animation finishes.
            AskQuestion();
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            foreach (var ball in answerVariants)
            {
                ball.gameObject.GetOrAddComponent<SealBallMouseEvent>().MouseEvent += DoAnswerClick;
            }
        }

        private void DoAnswerClick(SealBall target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_DOWN && canClick)
            {              
                // The clicked ball's number is compared with the hidden term's number, which stays
                // set even though its display is turned off.
                if (target.activeDisplay.currentNumber == unknownBall.activeDisplay.currentNumber)
                {
                    goodFXSoundClip.Play();
                    Debug.Log("Good click!");
                    RegisterAnswer(true, target.activeDisplay.currentNumber);
                    canClick = false;
                    StartCoroutine(DoGoodAnim(target));
                }
                else
                {
                    if (IsUniqueBadAnswer(target.activeDisplay.currentNumber))
                    {
                        RegisterAnswer(false, target.activeDisplay.currentNumber);
                        Debug.Log("bad click");
                        badFXSoundClip.Play();
                    }
                }
            }
        }

        private IEnumerator DoGoodAnim(SealBall target)
        {
            target.transform.DOMove(unknownBall.transform.position, 0.5f).SetEase(Ease.Linear);
            yield return new WaitForSeconds(2);

            foreach (var ball in calcBalls)
            {
                ball.FadeOut(0.5f);
            }
            yield return new WaitForSeconds(1);
            
            // The destination is the first child of the seal's current pose, which AskQuestion
            // randomizes.
            var targetPosition = seal.CurrentChild.transform.GetChild(0).transform.position;
            var time = tCalc.calcTime(target.transform.position, targetPosition);
            target.transform.DOMove(targetPosition, time).SetEase(Ease.Linear);
            
            yield return new WaitForSeconds(time);
            
            // revenire.

            var goalPosition = new Vector3(target.transform.position.x, 4.46f, 0);

            // The bounce goes straight up from where the ball reached the seal, to y 4.46.
            var time2 = tCalc.calcTime(target.transform.position, goalPosition);

            // Nine yoyo loops alternate up and down, and the odd count ends on goalPosition.
            // WaitForCompletion holds the coroutine through all nine, about 9 × (time2 + 0.1) s.
            yield return target.transform.DOMove(goalPosition, time2 + 0.1f).SetEase(Ease.OutExpo).SetLoops(9, LoopType.Yoyo)
                .WaitForCompletion();
            
            // asked already includes this question, so the last one ends the game instead of
            // fading.
            if (asked < toAsk)
            {
                fScreen.FadeInOut(FADE_IN_OUT_DURATION);
                yield return new WaitForSeconds(FADE_IN_OUT_DURATION);
                AskQuestion();
            }
            else
            {
                Debug.Log("end game!");
                die();
            }

        }
        
        private void AskQuestion()
        {
            seal.setRandomCurrentChildIndex();
            var first = true;
            // Only the first ball of each group passes true, so the shared colour randomizer is
            // rebuilt once per group and the remaining balls draw from it.
            foreach (var ball in answerVariants)
            {
                ball.Init(first);
                ball.ResetPosition();
                first = false;
            }

            first = true;
            foreach (var ball in calcBalls)
            {
                // Calc balls are re-enabled before Init, since FadeOut in the previous round left
                // them transparent.
                ball.gameObject.SetActive(true);
                ball.Init(first);
                first = false;
            }
             
            currentCalc = calcGen.GenerateCalc();
            // A calculation whose text matches this string is replaced once with a newly generated
            // one; the replacement is not checked again.
            if (currentCalc.ToString() == "4*4=16")
            {
                currentCalc = calcGen.GenerateCalc();
            }
            Debug.Log(currentCalc);
            
            firstTerm.setNumber(currentCalc.FirstTerm);
            secondTerm.setNumber(currentCalc.SecondTerm);
            resultTerm.setNumber(currentCalc.getResult());
            
            // With forceNotFour, the second term is hidden when the first shows 4, and otherwise
            // the first is hidden. So 4·7 hides 7, 6·4 hides 6, and 4·4 hides the second 4.
            if (forceNotFour)
            {
                unknownBall = firstTerm.activeDisplay.currentNumber == 4 ? secondTerm : firstTerm;
            }
            else
            {
                unknownBall = Random.Range(0f, 1f) <= .5f ? firstTerm : secondTerm;
            }
            var answer = unknownBall.activeDisplay.currentNumber;
                    
            // The hidden term keeps its number but shows no digits, and its ball uses child 0.
            unknownBall.activeDisplay.gameObject.SetActive(false);
            unknownBall.actualBall.setCurrentChildIndex(0);
            // Three close numbers within firstTermRange are joined by the answer, shuffled and
            // handed out by index. closeAnswers must have at least as many entries as
            // answerVariants.
            var closeAnswers = SimpleCalcGenerator.GenerateCloseNumbers(answer, calcGen.firstTermRange, 3);
            closeAnswers.Add(answer);
            ArrayUtils.randomizeList(ref closeAnswers);
            for (var i = 0; i < answerVariants.Length; i++)
            {
                answerVariants[i].setNumber(closeAnswers[i]);
            }

            RegisterQuestion(false);
            asked++;
            canClick = true;
        }

    }
}
