/*
 * Runs a division matching game: a bird on a branch shows a quotient, and the player clicks the
 * house whose dividend and divisor give that quotient. AskQuestion generates one correct
 * calculation plus distractors whose results lie within 8 of it, then deals them onto shuffled
 * houses. DoHouseClick compares integer division of the clicked house's terms with the bird's
 * number. A correct click runs DoGoodAnim, which moves the bird into the house and then fades to
 * the next question or ends the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using MathUtil;
using UnityEngine.SceneManagement;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using EduUtils.Common;
using EduUtils.GameUtil;
using EduUtils.Events;
using EduUtils.Sound;

namespace Games.Cap7.Game5
{
    public class BirdDivisionGame : Clasa2MainGameScript<int>
        {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public int toAsk = 8;
        public BirdHouse[] Houses;
        public ObjectSequence BirdOnBranch;
        public SimpleCalcGenerator calcGen;

        FadeScreen fScreen;
        SimpleCalc currentCalc;
        Randomizer birdRandom;
        bool canClick = true;
        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;

        [ReadOnly]
        public int asked;

        void Start() {
            SoundManager.reset();
            // load fx
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            // Selects which bird child appears on the branch each question; the house bird later
            // copies that same index.
            birdRandom = new Randomizer(BirdOnBranch.children, true);
            calcGen.Configure();
            foreach(var child in Houses) {
                child.gameObject.GetOrAddComponent<BirdHouseMouseEvent>().MouseEvent += DoHouseClick;
            }
            AskQuestion();
        }
        void AskQuestion() {
            Randomizer houseRandom = new Randomizer(Houses[0].house.children, false);
            currentCalc = calcGen.GenerateCalc(true);
            Debug.Log(currentCalc.ToString());
            int result = currentCalc.getResult();
            List<SimpleCalc> newResults = new List<SimpleCalc>();
            newResults.Add(currentCalc);
            // A distractor is kept only if its result differs from the correct one by 1 to 8: with
            // a correct result of 8, a quotient of 7 is accepted while 8 and 18 are rejected.
            int maxDifr = 8;
            // Draws continue until there is one calculation per house, and any candidate that
            // newResults.Contains reports as already present is skipped.
            while(newResults.Count < Houses.Length) {
                SimpleCalc newCalc = calcGen.GenerateCalc(false);
                int difference = Mathf.Abs(newCalc.getResult() - result);
                if(difference==0 || difference > maxDifr)
                    continue;
                if(!newResults.Contains(newCalc))
                    newResults.Add(newCalc);
            }
            BirdHouse[] houses = new BirdHouse[Houses.Length];
            // The shuffle works on a copy, so the Houses array keeps its order and Houses[0] stays
            // the source for houseRandom.
            Array.Copy(Houses, houses, Houses.Length);
            ArrayUtils.randomize<BirdHouse>(ref houses);
            ArrayUtils.randomizeList<SimpleCalc>(ref newResults);
            for(int i = 0; i < houses.Length; i++) {
                BirdHouse current = houses[i];
                current.firstTerm.setNumber(newResults[i].FirstTerm);
                current.secondTerm.setNumber(newResults[i].SecondTerm);
                current.house.setCurrentChildIndex(houseRandom.getRandom(false));
                // House birds stay hidden until a correct click, when DoGoodAnim turns the chosen
                // one on.
                current.bird.gameObject.SetActive(false);

            }
            BirdOnBranch.setCurrentChildIndex(birdRandom.getRandom(false));
            // Restores full opacity, because DoGoodAnim fades the branch bird to transparent.
            BirdOnBranch.CurrentChild.GetComponent<SpriteRenderer>().SetColorWithChildren(Color.white);
            BirdOnBranch.GetCurrentSavedComponent<Bird>().number.setNumber(result);
            // Incremented as each question is posed, so DoGoodAnim's asked < toAsk check counts
            // questions already shown.
            asked++;
            RegisterQuestion(false);
        }



        void DoHouseClick(BirdHouse target, MouseEventType type) {
            if(type == MouseEventType.CLICK && canClick) {
                int birdResult = BirdOnBranch.GetCurrentSavedComponent<Bird>().number.currentNumber;
                // Integer division, so the house value is the quotient of the two displayed terms;
                // it is also the value recorded with the answer.
                int houseResult = target.firstTerm.currentNumber / target.secondTerm.currentNumber;
                if(birdResult == houseResult) {
                    RegisterAnswer(true, houseResult);
                    canClick = false;
                    StartCoroutine(DoGoodAnim(target));
                    Debug.Log("good click!");
                    goodFXSoundClip.Play();
                }
                else {
                    if (IsUniqueBadAnswer(houseResult)) {
                        RegisterAnswer(false, houseResult);
                        Debug.Log("bad click!");
                        badFXSoundClip.Play();
                    }
                }
            }
        }
        IEnumerator DoGoodAnim(BirdHouse target) {
            // The house bird is set to the same child index as the branch bird, so the same bird
            // appears to land in the house.
            target.bird.setCurrentChildIndex(BirdOnBranch.CurrentChildIndex);
            Bird branchBird = BirdOnBranch.GetCurrentSavedComponent<Bird>();
            Bird houseBird = target.bird.GetCurrentSavedComponent<Bird>();
            houseBird.number.setNumber(branchBird.number.currentNumber);
            target.bird.gameObject.SetActive(true);
            SpriteRenderer birdRenderer = branchBird.gameObject.GetComponent<SpriteRenderer>();
            SpriteRenderer houseBirdRenderer = houseBird.gameObject.GetComponent<SpriteRenderer>();
            Color color = new Color(1, 1, 1, 0);
            // Starts the house bird fully transparent, so the two one-second tweens make it fade
            // in while the branch bird fades out.
            houseBirdRenderer.SetColorWithChildren(color);
            DOTween.To(() => birdRenderer.color, c => birdRenderer.SetColorWithChildren(c), color, 1f).SetEase(Ease.Linear);
            DOTween.To(() => houseBirdRenderer.color, c => houseBirdRenderer.SetColorWithChildren(c), Color.white, 1f).SetEase(Ease.Linear);
            yield return new WaitForSeconds(2f);
            if(asked < toAsk) {
                fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
                yield return new WaitForSeconds(FADE_IN_OUT_DURATION);
                AskQuestion();
                // Clicks stay blocked for 0.7 seconds after the new question is laid out.
                yield return new WaitForSeconds(0.7f);
                canClick = true;
            }
            else {
                Debug.Log("end game");
                die();
            }
        }
    }
}
