/*
 * Runs a jumping game. Each level shows a target number on the character and gives every mushroom
 * a calculation, numRight of which produce that number. A click compares the mushroom's result
 * with the displayed number. Once every matching mushroom has been clicked, DoGoodAnim jumps the
 * character across them to FinalJumpPosition, then either fades and generates the next level or
 * ends the game. canClick is shared by the click handler, the animation and GenerateLevel, so
 * clicks are ignored while the character moves.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EduUtils;
using EduUtils.GameUtil;
using EduUtils.Visual;
using Games.Shared;
using UnityEngine;
using EduUtils.Sound;
using EduUtils.Visual.FadeScreen;

namespace Games.Cap8.Game6
{
    public class MushroomJumperGame : Clasa2MainGameScript<int>
	{
        public float jumpPower = 0.5f;
        public int toAsk = 4;

        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public Mushroom[] allShrooms;
        public MathUtil.SimpleCalcGenerator calcGen;
        public MushroomJumperChar character;
        public Transform FinalJumpPosition;
        public FadeScreen fScreen;

        /// <summary>
        /// Counts generated levels, including the one built in Start; GenerateLevel increments it
        /// as its last step.
        /// </summary>
        [ReadOnly]
        public int asked;

        private Randomizer resultRandom = new Randomizer(1, 9);
        private bool canClick = false;

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;

        // Use this for initialization
        void Start ()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            // calcGen must be configured before GenerateLevel draws calculations from it.
            calcGen.Configure();

            GenerateLevel();

            // The fade screen is created in code here and is used only between levels in
            // DoGoodAnim.
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");

            foreach (Mushroom shroom in allShrooms)
            {
                shroom.gameObject.GetOrAddComponent<MushroomMouseEvent>().MouseEvent +=
                    doShroomClick;
            }
        }

        void doShroomClick(Mushroom target, EduUtils.Events.MouseEventType type)
        {
            // Mushrooms already clicked are ignored, so a correct one is never registered twice.
            if (type == EduUtils.Events.MouseEventType.CLICK && canClick && target.clicked == false)
            {
                int result = character.nrDisplay.currentNumber;

                if (result == target.calc.getResult())
                {
                    goodFXSoundClip.Play();
                    Debug.Log("good click");
                    character.character.setCurrentChildIndex(0);
                    RegisterAnswer(true, target.calc.getResult());
                    target.clicked = true;
                    bool allFound = true;

                    // The level is finished only when no unclicked mushroom with the target result
                    // remains. Example: with target 6 and mushrooms 2+4, 3+3 and 9-3, allFound
                    // stays false until the third one is clicked.
                    foreach (Mushroom shroom in allShrooms)
                    {
                        if (shroom.calc.getResult() == result && shroom.clicked == false)
                        {
                            allFound = false;
                        }
                    }

                    if (allFound)
                    {
                        canClick = false;
                        StartCoroutine(DoGoodAnim());
                        Debug.Log("all good!");
                        goodFXSoundClip.Play();
                    }
                    else
                    {
                        // A partial success registers a new question, so each remaining correct
                        // mushroom is scored on its own.
                        RegisterQuestion(false);
                    }
                }
                else {
                    // A wrong value is registered only if IsUniqueBadAnswer accepts it; the
                    // mushroom stays clickable.
                    if (IsUniqueBadAnswer(target.calc.getResult())) {
                        character.character.setCurrentChildIndex(1);
                        RegisterAnswer(false, target.calc.getResult());
                        Debug.Log("bad click");
                        badFXSoundClip.Play();
                    }
                }
            }
        }

        IEnumerator DoGoodAnim()
        {
            // Each jump's duration comes from tCalc.calcTime for that jump's start and end. The
            // coroutine waits exactly that long, so the next jump starts where the last one
            // landed.
            TimeCalculator tCalc = new TimeCalculator(character.transform.position, allShrooms[0].transform.position, 0.5f);
            List<Mushroom> correctShrooms = new List<Mushroom>();

            // Correct mushrooms are visited in allShrooms order, not in the order they were
            // clicked.
            for (int i = 0; i < allShrooms.Length; i++)
            {
                if (character.nrDisplay.currentNumber == allShrooms[i].calc.getResult())
                {
                    correctShrooms.Add(allShrooms[i]);
                }
            }

            character.bula.SetActive(false);

            for (int i = 0; i < correctShrooms.Count; i++)
            {
                character.character.setCurrentChildIndex(2);

                float time = tCalc.calcTime(character.transform.position, correctShrooms[i].JumpTarget.transform.position);
                character.transform.DOJump(correctShrooms[i].JumpTarget.transform.position, jumpPower, 1, time).SetEase(Ease.Linear);
                yield return new WaitForSeconds(time);

                // After landing, the mushroom hides its calculation and switches to its second
                // child; setting clicked to false in the next level undoes both.
                correctShrooms[i].calcHolder.SetActive(false);
                correctShrooms[i].shroom.setCurrentChildIndex(1);
                character.character.setCurrentChildIndex(0);
                yield return new WaitForSeconds(0.5f);
            }

            float finalJumpTime = tCalc.calcTime(character.transform.position, FinalJumpPosition.position);
            character.character.setCurrentChildIndex(2);
            character.transform.DOJump(FinalJumpPosition.position, jumpPower, 1, finalJumpTime).SetEase(Ease.Linear);

            yield return new WaitForSeconds(finalJumpTime);

            // asked was already incremented when this level was generated, so with toAsk 4 the
            // fourth completed level ends the game.
            if (asked < toAsk)
            {
                fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);

                // The character reset and the new level are applied FADE_IN_OUT_DURATION after the
                // fade starts.
                yield return new WaitForSeconds(FADE_IN_OUT_DURATION);

                character.character.setCurrentChildIndex(0);
                character.resetter.DoReset();
                character.bula.SetActive(true);
                GenerateLevel();
            }
            else
            {
                Debug.Log("end game");
                die();
            }
        }

        private void GenerateLevel()
        {
            int result = resultRandom.getRandom();
            Randomizer numOfRight = new Randomizer(2, 3);

            character.nrDisplay.setNumber(result);

            bool isOkEquation = false;
            List<MathUtil.SimpleCalc> calcs = new List<MathUtil.SimpleCalc>();

            int numRight = numOfRight.getRandom();

            // Draws calculations until numRight distinct ones give the result. Contains relies on
            // SimpleCalc equality, so calcGen must be able to produce that many distinct matches
            // for the loop to end.
            for (int i = 0; i < numRight; i++)
            {
                isOkEquation = false;

                while (isOkEquation == false)
                {
                    MathUtil.SimpleCalc calc = calcGen.GenerateCalc(false);
                    isOkEquation = (calc.getResult() == result) && (calcs.Contains(calc) == false);

                    if (isOkEquation)
                    {
                        calcs.Add(calc);
                    }
                }
            }

            // The remaining mushrooms get distinct calculations with any other result, so exactly
            // numRight mushrooms match. Example: 6 mushrooms with numRight 3 gives 3 matching and
            // 3 non-matching.
            for (int i = 0; i < allShrooms.Length - numRight; i++)
            {
                isOkEquation = false;

                while (isOkEquation == false)
                {
                    MathUtil.SimpleCalc calc = calcGen.GenerateCalc(false);
                    isOkEquation = (calc.getResult() != result) && (calcs.Contains(calc) == false);

                    if (isOkEquation)
                    {
                        calcs.Add(calc);
                    }
                }
            }

            // calcs holds one entry per mushroom; shuffling puts the matching calculations on
            // random mushrooms.
            EduUtils.Common.ArrayUtils.randomizeList<MathUtil.SimpleCalc>(ref calcs);

            for (int i = 0; i < calcs.Count; i++)
            {
                if (calcs[i].getResult() == result)
                {
                    Debug.Log(calcs[i].ToString());
                }

                // Resetting clicked restores the alpha, the first sprite and the calculation
                // display before the new terms are set.
                allShrooms[i].clicked = false;
                allShrooms[i].setCalc(calcs[i]);
            }

            character.nrDisplay.setNumber(result);
            // Turns clicks back on after DoGoodAnim turned them off when the previous level was
            // completed.
            canClick = true;

            RegisterQuestion(false);
            asked++;
        }
	}
}
