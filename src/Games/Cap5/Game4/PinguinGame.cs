/*
 * Cycles through the penguins, giving each one a calculation in its bubble and spawning one
 * numbered fish per idle position, with the right result among them. The fish rise one after
 * another, and clicks open only after the last one arrives. Clicking the right fish sends it to
 * the penguin, reveals the result and sinks the others. FishAnimDone then moves to the next
 * penguin, or ends the game after toAsk questions. Caught fish stay with their penguins until the
 * rotation wraps, when a fade clears them.
 */
using EduUtils.Common;
using EduUtils.Interface;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using MathUtil;
using System.Collections;
using System.Collections.Generic;
using EduUtils.Events;
using DG.Tweening;
using SimpleCalc = MathUtil.SimpleCalc;
using SimpleCalcGenerator = MathUtil.SimpleCalcGenerator;
using EduUtils.Sound;
using UnityEngine;
using UnityEngine.Serialization;

namespace Games.Cap5.Game4
{
    public class PinguinGame : Clasa2MainGameScript<int>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public Pinguin[] pinguins;
        public int toAsk = 6;
        [ReadOnly]
        public int currentPinguin;
        public Transform[] fishIdlePosition;
        public Fish fishPrefab;
        public SimpleCalcGenerator calcGen;
        public float fishSpawnY = -7.87f;

        [ReadOnly]
        public int asked;
        private FadeScreen fScreen;
        private SimpleCalc currentCalc;

        /// <summary>
        /// fishAnswers holds the current question's uncaught fish, which the next AskQuestion
        /// destroys. fishesInHand keeps caught fish until the penguin rotation wraps.
        /// </summary>
        private List<Fish> fishAnswers;
        private List<Fish> fishesInHand = new List<Fish>();
        private bool canClick = false;
        
        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;

        private void Start()
        {            
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip);
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip);
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            calcGen.Configure();
            AskQuestion(pinguins[currentPinguin]);
        }
        
        private void AskQuestion(Pinguin pinguin)
        {
            // Null only before the first question.
            if (fishAnswers != null)
            {
                foreach (var fish in fishAnswers)
                {
                    Destroy(fish.gameObject);
                }
            }
            fishAnswers = new List<Fish>();
            // Hides every bubble before the asked penguin's bubble is turned on below, so only one
            // shows.
            DisableAllPinguins();
            currentCalc = calcGen.GenerateCalc();
            Debug.Log(currentCalc);
            pinguin.bubble.SetActive(true);
            // The result is written now but stays hidden until the right fish is clicked.
            pinguin.resultTerm.gameObject.SetActive(false);
            pinguin.firstTerm.setNumber(currentCalc.FirstTerm);
            pinguin.secondTerm.setNumber(currentCalc.SecondTerm);
            pinguin.resultTerm.setNumber(currentCalc.getResult());

            var fishValues = new List<int>();
            fishValues.Add(currentCalc.getResult());
            // The candidates are the result plus close numbers from GenerateCloseNumbers with a
            // count of 2 within resultRange. fishValues[i] is read once per idle position, so the
            // list must be at least as long as fishIdlePosition.
            fishValues.AddRange(SimpleCalcGenerator.GenerateCloseNumbers(pinguin.resultTerm.currentNumber,  calcGen.resultRange, 2));
            ArrayUtils.randomizeList(ref fishValues);

            Tween lastTween = null;
            for (var i = 0; i < fishIdlePosition.Length; i++)
            {
                var idlePosition = fishIdlePosition[i];
                var fish = Instantiate(fishPrefab);
                fish.NumberDisplay.setNumber(fishValues[i]);
                fish.transform.position = idlePosition.position;
                fish.transform.setY(fishSpawnY);
                // Each fish starts at fishSpawnY and rises to its idle height over 0.5 s after a
                // delay of 0.5 × i s. With three positions, the last fish starts at 1 s and
                // arrives at 1.5 s.
                lastTween = fish.transform.DOMoveY(idlePosition.position.y, .5f).SetEase(Ease.Linear).SetDelay(.5f * i); 
                fish.gameObject.GetOrAddComponent<FishMouseEvent>().MouseEvent += doFishClick;
                fishAnswers.Add(fish);
            }

            // Clicks open when the last fish arrives. With no idle positions, lastTween stays null
            // and canClick stays false.
            if (lastTween != null)
            {
                lastTween.OnComplete(() => { canClick = true; });
            }
            asked++;
            RegisterQuestion(false);
        }

        private void DisableAllPinguins()
        {
            foreach (var pinguin in pinguins)
            {
                pinguin.bubble.SetActive(false);
            }
        }

        private void doFishClick(Fish target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_DOWN && canClick)
            {
                // The clicked fish's shown number is compared with the result. Wrong fish stay
                // clickable.
                if (target.NumberDisplay.currentNumber == currentCalc.getResult())
                {
                    Debug.Log("good click!");
                    goodFXSoundClip.Play();
                    RegisterAnswer(true, target.NumberDisplay.currentNumber);
                    canClick = false;
                    target.NumberDisplay.gameObject.SetActive(false);
                    pinguins[currentPinguin].resultTerm.gameObject.SetActive(true);
                
                    // Moved from the answer list so the next AskQuestion does not destroy the fish
                    // held by the penguin, and unhooked so that it answers no later question.
                    fishesInHand.Add(target);
                    fishAnswers.Remove(target);
                    target.GetComponent<FishMouseEvent>().MouseEvent -= doFishClick;
                    // Once the caught fish lands, FishAnimDone decides between the next penguin
                    // and the end of the game.
                    target.transform.DOMove(pinguins[currentPinguin].fishTarget.position, .5f).SetEase(Ease.OutBounce).OnComplete( () => { StartCoroutine(FishAnimDone()); });
                
                    // The other fish sink back to fishSpawnY; the next AskQuestion destroys them.
                    foreach (var fish in fishAnswers)
                    {
                        fish.transform.DOMoveY(fishSpawnY, .5f).SetEase(Ease.Linear);
                    }
                    
                }
                else
                {
                    // A wrong fish is registered and plays the bad sound only when
                    // IsUniqueBadAnswer returns true.
                    if (IsUniqueBadAnswer(target.NumberDisplay.currentNumber))
                    {
                        RegisterAnswer(false, target.NumberDisplay.currentNumber);
                        Debug.Log("bad click");
                        badFXSoundClip.Play();
                    }

                }
            }
            
        }

        private IEnumerator FishAnimDone()
        {
            // asked already includes the question just answered, so the game ends right after
            // question toAsk.
            if (asked >= toAsk)
            {
                Debug.Log("end game");
                die();
            }
            else
            {
                yield return new WaitForSeconds(.5f);
                currentPinguin++;
                // With three penguins, finishing penguin 2 sets currentPinguin to 3, which wraps
                // to 0. The fade starts, the three held fish are destroyed half a second in, and
                // penguin 0 is asked again.
                if (currentPinguin >= pinguins.Length)
                {
                    currentPinguin = 0;
                    fScreen.FadeInOut();
                    yield return new WaitForSeconds(.5f);
                    foreach (var fish in fishesInHand)
                    {
                        Destroy(fish.gameObject);
                    }
                    fishesInHand.Clear();
                    
                }
                AskQuestion(pinguins[currentPinguin]);
            }
        }
        
    }
}
