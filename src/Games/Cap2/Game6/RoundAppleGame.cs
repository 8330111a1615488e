/*
 * Runs a rounding game over two levels of toAskPerLevel questions. A big apple and a small apple
 * show a number, and the player picks the cart holding that number rounded to the nearest hundred.
 * AskQuestion sets the numbers, spawns the small apple and enables clicks once it arrives. A
 * correct cart click disables clicks and starts DoGoodAnimation. That coroutine rolls the apple
 * along path to the tens-digit waypoint, then toward the chosen hundred, drops it, fades and calls
 * AskQuestion again. RoundAppleRandomRule filters the numbers the randomizer may give.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using EduUtils.GameUtil;
using EduUtils.Events;
using EduUtils;
using EduUtils.Common;
using EduUtils.Visual.FadeScreen;
using EduUtils.Visual;
using EduUtils.Sound;

namespace Games.Cap2.Game6
{
    
    public class RoundAppleGame : Clasa2MainGameScript<int>
    {
        public int toAskPerLevel = 4;

        public AudioClip goodFXClip, badFXClip;
        private SoundClip goodFXSoundClip, badFXSoundClip;
        public DOTweenPath path;
        public ObjectSequenceNumberDisplay[] carts;
        public ObjectSequenceNumberDisplay bigApple, applePrefab;
        public Vector3 smallAppleScale = new Vector3(0.242f, 0.242f, 0.242f);
        public Transform smallSpawnPoint, smallTargetPoint;
        public float cartYTarget = -4.781f, ariciTargetX = -7.83f;

        public Randomizer numberRandom;
        private ObjectSequenceNumberDisplay smallApple;
        private bool secondLevel;
        public GameObject arici;
        [ReadOnly]
        public int asked;
        private bool canClick;
        private int correctAnswer;
        private FadeScreen fScreen;
        /// <summary>
        /// Gives the tween duration for every apple move, from a distance or from two points.
        /// </summary>
        private TimeCalculator tCalc = new TimeCalculator(2.35f, 0.7f);
        private Randomizer colorRandom;
        // Start is called before the first frame update
        void Start()
        {
            EduUtils.Sound.SoundManager.reset();

            goodFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(badFXClip, "SFX");
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            // Numbers are drawn from 200 to 899 under RoundAppleRandomRule.
            numberRandom = Randomizer.CreateRandomizer<RoundAppleRandomRule>(200, 899, false);
            //Attach the number display mouse event listeners to the carts
            foreach (ObjectSequenceNumberDisplay cart in carts)
            {
                cart.gameObject.GetOrAddComponent<NumberDisplayMouseEvent>().MouseEvent += doCartClick;
            }
            AskQuestion();
        }

        private void doCartClick(ObjectSequenceNumberDisplay target, MouseEventType type)
        {
            if (canClick && type == MouseEventType.MOUSE_DOWN)
            {
                if (target.currentNumber == correctAnswer)
                {
                    //solved it!
                    Debug.Log("Good answer");
                    goodFXSoundClip.Play();
                    // Clicks stay off from here until the next apple finishes arriving in
                    // AskQuestion.
                    canClick = false;
                    StartCoroutine(DoGoodAnimation());
                    RegisterAnswer(true, target.currentNumber);
                }
                else
                {
                    if (IsUniqueBadAnswer(target.currentNumber))
                    {
                        RegisterAnswer(false, target.currentNumber);
                        Debug.Log("Bad answer");
                        badFXSoundClip.Play();
                    }
                }
            }
        }

        private IEnumerator DoGoodAnimation()
        {
            //player got the right answer
            int positionIndex = (bigApple.currentNumber / 10) % 10;
            Debug.Log(positionIndex);
            // The tens digit picks the waypoint: for 347 it is 4, so the apple rolls over wps[0]
            // to wps[4], and path needs more waypoints than that digit.
            List<Vector3> numberPath = new List<Vector3>();
            // If the number rounds up, the cart path runs forward from that waypoint to the end:
            // 372 goes to 400 over wps[7..end]. Otherwise it runs back to wps[0]: 327 goes to 300
            // over wps[2..0].
            List<Vector3> cartPath = new List<Vector3>();
            float numberDistance = 0F;
            float cartDistance = 0F;
            //calculate the number path
            for (int i = 0; i <= positionIndex; i++)
            {
                numberPath.Add(path.wps[i]);
                if (i > 0)
                {
                    numberDistance += Vector3.Distance(numberPath[i - 1], numberPath[i]);
                }

            }
            //calculate the cart path
            if (bigApple.currentNumber < correctAnswer)
            {
                //add waypoints after the important number
                for (int i = positionIndex; i < path.wps.Count; i++)
                {
                    cartPath.Add(path.wps[i]);
                }
                
            }
            else  //bigger number
            {
                //add waypoints previous to the placed number
                for (int i = positionIndex; i >= 0; i--)
                {
                    cartPath.Add(path.wps[i]);
                }
            }
            
            for (int i = 0; i < cartPath.Count; i++)
            {
                if (i > 0)
                {
                    cartDistance += Vector3.Distance(cartPath[i - 1], cartPath[i]);
                }
            }



            //rotate the number and the cart
            float numberDuration = tCalc.calcTime(numberDistance);
            float cartDuration = tCalc.calcTime(cartDistance);
            // Each full turn is split into four incremental 90° loops, with about one turn per
            // started 0.7 s. For example, a 1.5 s roll makes 3 turns, which is 12 loops of 0.125
            // s.
            int numberRotations = Mathf.CeilToInt(numberDuration / 0.7f);
            int cartRotations = Mathf.CeilToInt(cartDuration / 0.7f);

            //hedgehog push animation
            arici.transform.DOMoveX(ariciTargetX, 0.2F).SetEase(Ease.InOutCubic).SetLoops(2,LoopType.Yoyo);
            yield return new WaitForSeconds(0.1F);

            smallApple.transform.DOPath(numberPath.ToArray(), numberDuration, PathType.CatmullRom, PathMode.TopDown2D).SetEase(Ease.InOutCubic);
            smallApple.transform.DOBlendableLocalRotateBy(new Vector3(0, 0, -90), numberDuration/4/numberRotations, RotateMode.LocalAxisAdd).SetEase(Ease.InOutCubic).SetLoops(numberRotations*4,LoopType.Incremental);
            yield return new WaitForSeconds(numberDuration+0.5F);
            

            // The spin follows the travel direction: +90 when rolling back to the lower hundred,
            // -90 otherwise.
            smallApple.transform.DOBlendableLocalRotateBy(new Vector3(0, 0, correctAnswer < bigApple.currentNumber ? 90 : -90), cartDuration / 4 / cartRotations, RotateMode.LocalAxisAdd).SetEase(Ease.InOutCubic).SetLoops(cartRotations * 4, LoopType.Incremental);
            smallApple.transform.DOPath(cartPath.ToArray(), cartDuration, PathType.CatmullRom, PathMode.TopDown2D).SetEase(Ease.InOutCubic);
            yield return new WaitForSeconds(cartDuration+0.5F);
            smallApple.transform.DOMoveY(cartYTarget, 0.3F).SetEase(Ease.InOutCubic);
            yield return new WaitForSeconds(0.6F);
            // The apple is destroyed before the fade, and AskQuestion then spawns a new one.
            Destroy(smallApple.gameObject);
            this.fScreen.FadeInOut(1.0F, 0.5F);
            yield return new WaitForSeconds(1.0F);
            AskQuestion();
        }

        private void AskQuestion()
        {
           
            // Each level asks toAskPerLevel questions. The first time the count is reached it
            // resets for the second level, and the second time the game ends, so a value of 4
            // gives 8 questions.
            if (asked >= toAskPerLevel)
            {
                if (!secondLevel)
                {
                    asked = 0;
                    secondLevel = true;
                }
                else
                {
                    die();
                    Debug.Log("End game!");
                    return;
                }
            }
            int desiredNumber = numberRandom.getRandom(false);
            bigApple.setNumber(desiredNumber);
            correctAnswer = Round(desiredNumber, secondLevel);
            // The wrong cart shows the other neighbouring hundred: 347 gives 300 and 400, and 372
            // gives 400 and 300. The offset is 100 at either level.
            int badNumber = correctAnswer + (correctAnswer < desiredNumber ? (secondLevel?100: 100): (secondLevel ? 100 : 100) * -1);

            List<int> answers = new List<int> { correctAnswer, badNumber };
            // Sorting puts the smaller hundred first. Only two answers exist, so carts must not
            // have more entries than that.
            answers.Sort();
            
            for (int i = 0; i < carts.Length; i++)
            {
                carts[i].setNumber(answers[i]);
            }

            bigApple.setNumber(desiredNumber);
            smallApple = Instantiate(applePrefab, smallSpawnPoint.position, Quaternion.identity);
            smallApple.transform.localScale = smallAppleScale;
            smallApple.setNumber(desiredNumber);
            float time = tCalc.calcTime(smallApple.transform.position, smallTargetPoint.position);
            // Clicks open only when the apple reaches the target point.
            smallApple.transform.DOMove(smallTargetPoint.position, time).SetEase(Ease.InOutCubic).OnComplete(delegate { canClick = true; });
            smallApple.transform.DOBlendableRotateBy(new Vector3(0, 0, -90), time/4, RotateMode.LocalAxisAdd).SetEase(Ease.InOutCubic).SetLoops(4, LoopType.Incremental);
            RegisterQuestion();
            asked++;
        }

        public int Round(int nr, bool zeci)
        {
            // Rounds to the nearest hundred with halves going up: 350 → 3.5 → 4 → 400, and 349 →
            // 300. Both values of zeci divide and multiply by 100.
            return (int)(Math.Round(nr/ (zeci?100F:100F),MidpointRounding.AwayFromZero)* (zeci ? 100F : 100F));
        }
    }

    /// <summary>
    /// Blocks numbers that end in 0 or have 0 as the tens digit, blocks numbers already asked, and
    /// tracks how many stay available.
    /// </summary>
    public class RoundAppleRandomRule : IRandomizerRule<int>
    {
        private int nrLeft;
        private List<int> asked = new List<int>();
        private int initialNrLeft;
        private int lastBlock;

        public RoundAppleRandomRule(int min, int max)
        {
            // The range is inclusive, so 200 to 899 gives 700.
            nrLeft = max - min + 1;
            initialNrLeft = nrLeft;
        }

        public virtual void Reset()
        {
            asked = new List<int>();
            nrLeft = initialNrLeft;

        }

        /// <summary>
        /// A number that fails a digit test is also recorded through addBlock, which lowers nrLeft.
        /// For example, 350, 305 and 300 are blocked, while 347 passes unless it was asked before.
        /// </summary>
        public bool IsBlocked(int arg)
        {
            //avem un numar cu ambele chestii 0 -> block
            if (arg % 10 == 0 || arg %100 == 0)
            {
                addBlock(arg);
                return true;
            }
            //avem un numar care se intra in categoria >8
            if(arg%100 < 9)
            {
                addBlock(arg);
                return true;
            }

            if(Mathf.FloorToInt(arg/10)%10 == 0)
            {
                addBlock(arg);
                return true;
            }

            return asked.Contains(arg);
        }
        public void addBlock(int arg)
        {
            // Duplicates are ignored, so nrLeft counts each number only once.
            if (asked.Contains(arg))
            {
                return;
            }
            
            asked.Add(arg);
            nrLeft--;
            lastBlock = arg;

        }
        public int getLastBlock()
        {
            return lastBlock;
        }
        public int getNumbersLeft()
        {
            return nrLeft;
        }

        public void removeBlock(int arg)
        {
            
            asked.Remove(arg);
            nrLeft++;

        }

        public bool hasNumbersLeft()
        {
            return nrLeft > 0;
        }
    }
}
