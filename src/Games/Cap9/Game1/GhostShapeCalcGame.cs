/*
 * Runs a calculation game over a random carpet of shapes. FillShapes generates four calculations
 * and writes their terms and operations onto the shapes. LoadCalc then asks about one shape
 * through a bubble that shows the matching operation. The player types into calcController:
 * LateUpdate shows a blinker until the typed calculation has the asked result, and Check accepts
 * either the bare result or any calculation with the same result. After the stars, the game ends
 * once toAsk carpets are used up; otherwise it fades, and the next question loads while the screen
 * is covered.
 */
using System.Collections.Generic;
using DG.Tweening;
using EduUtils;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using Games.Shared;
using MathUtil;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Games.Cap9.Game1
{
    public class GhostShapeCalcGame : Clasa2MainGameScript<string>
    {
        /// <summary>
        /// Counts carpets, not single questions: asked rises only when every index of the current
        /// carpet's randomizer has been used.
        /// </summary>
        public int toAsk = 1;

        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public ParticleSystemEvent starsFX;
        public ObjectSequence carpet;
        public ObjectSequence[] numbers;
        public ObjectSequence bubble;
        public GameObject checkButton;

        public SimpleCalcGenerator calcGenerator;
        public CalcController calcController;
        /// <summary>
        /// Entry i is the calculation written onto shapes[i] and shown by bubble child i.
        /// </summary>
        public List<TempCalc> generatedCalcs;

        public int asked;

        private Randomizer questionRandom;
        private Randomizer shapeRandom;
        private TempCalc currentCalc;
        private FadeScreen fScreen;

        private Shape[] shapes;

        private bool canClick = true;

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;

       

        // Use this for initialization
        public void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            checkButton.AddComponent<MouseEventSystem>().MouseEvent +=
                Check;

            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            fScreen.FadeEvent += FScreen_FadeEvent;

            shapeRandom = new Randomizer(carpet.children);

            FillShapes();
             LoadCalc();
        }

        /// <summary>
        /// Hides the blinker only when the typed text parses as a calculation with the asked
        /// result; text that fails to parse or gives another result shows it.
        /// </summary>
        private void checkCalcFormat()
        {
            SimpleCalc calc;
            SimpleCalc.ParseResult result = SimpleCalc.FromString(calcController.GetCalc(), out calc);

            if (result == SimpleCalc.ParseResult.OK)
            {
                Debug.Log(string.Format("Written calculation:{0}", calc));
                if (currentCalc.calc.getResult() == calc.getResult())
                {
                    calcController.HideBlinker();
                    return;
                }
            }

            calcController.ShowBlinker();
        }

        /// <summary>
        /// Runs every frame while answering is enabled, so the blinker tracks the typed text as it
        /// changes.
        /// </summary>
        public void LateUpdate() {
            if(canClick)
            {
                checkCalcFormat();
            }
        }
        
        /// <summary>
        /// VISIBLE fires while the screen is covered, so the next question is swapped in
        /// unseen. Input is re-enabled only once the screen is INVISIBLE again.
        /// </summary>
        private void FScreen_FadeEvent(FadeScreen target, FadeState state)
        {
            if (state == FadeState.VISIBLE)
            {
                // When questionRandom runs out, a new carpet with new calculations replaces the
                // old one before the next question is drawn.
                if (!questionRandom.randomRule.hasNumbersLeft())
                {
                    FillShapes();
                }

                calcController.ClearCalc();
                LoadCalc();
            }

            if (state == FadeState.INVISIBLE)
            {
                calcController.canType = true;
                canClick = true;
            }
        }

        private void FillShapes()
        {
            generatedCalcs = GenerateCalcs();

            carpet.setCurrentChildIndex(shapeRandom.getRandom());

            // Shapes are paired with generatedCalcs in the order GetComponentsInChildren returns
            // them, so a carpet may hold at most the four calculations GenerateCalcs makes.
            shapes = carpet.CurrentChild.GetComponentsInChildren<Shape>();

            for (int i = 0; i < shapes.Length; i++)
            {
                SimpleCalc calc = generatedCalcs[i].calc;

                int firstTerm = calc.FirstTerm;
                int secondTerm = calc.SecondTerm;

                shapes[i].shapeNumbers[0].currentNumber = firstTerm;
                shapes[i].shapeNumbers[1].currentNumber = secondTerm;

                shapes[i].operationType = generatedCalcs[i].operation;
                shapes[i].shapeCalc = calc;
            }

            // Rebuilt over this carpet's shapes, so each carpet's questions come from a fresh
            // pool.
            questionRandom = new Randomizer(shapes);
        }

        private void LoadCalc()
        {
            int index = questionRandom.getRandom();
            currentCalc = generatedCalcs[index];

            // Each bubble child is itself a sequence whose children carry a BubbleOperation; the
            // child matching this shape's operation is shown.
            bubble.setCurrentChildIndex(index);

            ObjectSequence currentSequence = bubble.CurrentChild.GetComponent<ObjectSequence>();
            var operation = shapes[index].operationType;
            int correctIndex = GetAskedIndex(currentSequence, operation);

            currentSequence.setCurrentChildIndex(correctIndex);

            Debug.Log(string.Format("Asked calc:{0}", shapes[index].shapeCalc));

            RegisterQuestion(false);
        }

        /// <summary>
        /// Returns the position of the first child whose BubbleOperation matches op, or -1 if none
        /// does; every child must have that component.
        /// </summary>
        private int GetAskedIndex(ObjectSequence bubble, MathUtil.MathOperation op)
        {
            GameObject[] shapeSequences = bubble.transform.GetChildrenAsGameObjects();
            int index = 0;

            foreach (GameObject go in shapeSequences)
            {
                if (go.GetComponent<BubbleOperation>().operation == op)
                    return index;

                index++;
            }

            return -1;
        }

        void Check(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.CLICK && canClick)
            {
                
                SimpleCalc calc;
                string typed = calcController.GetCalc();
                int ans;

                // A bare number equal to the result is accepted first, e.g. typing 42 when 35+7 is
                // asked.
                if (int.TryParse(typed, out ans) && currentCalc.calc.getResult() == ans)
                {
                    calcController.canType = false;
                    canClick = false;
                    Instantiate(starsFX, Vector3.zero, transform.rotation).ParticleSystemDone +=
                        GhostShapeCalcGame_ParticleSystemDone;
                    Debug.Log("GOOD!");
                    goodFXSoundClip.Play();
                    RegisterAnswer(true, typed);
                    return;
                }
                // Otherwise the text must parse as a calculation; only results are compared, so
                // 40+2 is accepted for 35+7.
                var result = SimpleCalc.FromString(typed, out calc);

                if (result == SimpleCalc.ParseResult.OK) {
                    Debug.Log(string.Format("Written calculation:{0}", calc));
                    if (currentCalc.calc.getResult() == calc.getResult()) {
                        calcController.canType = false;
                        canClick = false;
                        Instantiate(starsFX, Vector3.zero, transform.rotation).ParticleSystemDone +=
                            GhostShapeCalcGame_ParticleSystemDone;
                        Debug.Log("GOOD!");
                        goodFXSoundClip.Play();
                        RegisterAnswer(true, typed);
                        return;
                    }
                    // A valid calculation with the wrong result is registered only if
                    // IsUniqueBadAnswer accepts the typed text.
                    if (IsUniqueBadAnswer(typed)) {
                        RegisterAnswer(false, typed);
                        Debug.Log("BAD!");
                        badFXSoundClip.Play();
                        return;
                    }
                } else { //Something wrong with the format
                    // Text that does not parse only plays the bad sound and is not registered as
                    // an answer.
                    badFXSoundClip.Play();
                    Debug.Log(result.ToString());
                }

                
            }
        }

        private void GhostShapeCalcGame_ParticleSystemDone(ParticleSystemEvent target)
        {
            // asked advances only after the last question of a carpet, so the game lasts toAsk
            // carpets.
            if (!questionRandom.randomRule.hasNumbersLeft())
            {
                asked++;

                if (asked >= toAsk)
                {
                    Debug.Log("END GAME!");
                    die();
                    return;
                }
            }

            fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
        }

        private List<TempCalc> GenerateCalcs()
        {
            List<TempCalc> generatedCalcs = new List<TempCalc>();

            SimpleCalc calc;    

            // ranges is indexed by operation index: addition and subtraction use terms of 20..99,
            // multiplication 1..9, and division a dividend of 1..90.
            NumberRange twoDigitRange = new NumberRange(20, 99);

            NumberRange oneDigitRange = new NumberRange(1, 9);
            NumberRange dividendRange = new NumberRange(1, 90);

            List<NumberRange> ranges = new List<NumberRange>
            {
                twoDigitRange,twoDigitRange,oneDigitRange,dividendRange
            };

            // Operation indices come from randomOp. The rule is reset whenever it runs out, so the
            // draws continue past its pool.
            Randomizer randomOp = new Randomizer(0, 3);

            // Exactly four calculations are produced, one per loop pass.
            while (generatedCalcs.Count < 4)
            {
                int operationIndex = randomOp.getRandom();

                calcGenerator.useAddition = operationIndex == 0;
                calcGenerator.useSubstraction = operationIndex == 1;
                calcGenerator.useMultiplication = operationIndex == 2;
                calcGenerator.useDivision = operationIndex == 3;

                calcGenerator.firstTermRange = ranges[operationIndex];

                // Division uses a second term of 1..9 and results of 1..10. The other operations
                // use the same range for both terms and results of 1..100. Example: multiplication
                // draws both terms from 1..9.
                if (operationIndex == 3)
                {
                    calcGenerator.secondTermRange = new NumberRange(1, 9);
                    calcGenerator.resultRange = new NumberRange(1, 10);
                }
                else
                {
                    calcGenerator.secondTermRange = ranges[operationIndex];
                    calcGenerator.resultRange = new NumberRange(1, 100);
                }

                // Called after each settings change so the generator picks up the new flags and
                // ranges.
                calcGenerator.Configure();

                calc = calcGenerator.GenerateCalc(true);

                TempCalc newCalc = new TempCalc();
                newCalc.calc = calc;
                // The operation is copied out so that the shape, and through it the bubble, can be
                // matched on it.
                newCalc.operation = calc.operation;

                generatedCalcs.Add(newCalc);

                //reset the rule
                if (!randomOp.randomRule.hasNumbersLeft())
                {
                    randomOp.randomRule.Reset();
                }
            }

            return generatedCalcs;
        }
    }
}
