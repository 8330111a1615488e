/*
 * Runs a weighing-scale question loop. At start it builds one multiplication for each object on
 * the scale, each with a different first term, and sorts them so that object index k pairs with
 * the k-th smallest first term. Each question draws an object, shows it with SecondTerm items and
 * the reference value, and lets the player pick among kids showing the product and close numbers.
 * A correct pick reveals the scale display and, after an effect, fades to the next question or
 * ends the game once toAsk is reached. Repeated wrong picks are ignored.
 */
using UnityEngine;
using EduUtils.Visual;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Visual.FadeScreen;
using MathUtil;
using EduUtils.Common;
using EduUtils.Sound;

namespace Games.Cap10.Game3 {

    public class CantarGame : Clasa2MainGameScript<int> {

        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        [Range(1, 11)]
        public int toAsk = 6;

        public ObjectSequence objectsOnCantar;
        public ObjectSequence referenceObject;

        public ObjectSequence[] kids;
        public ObjectSequenceNumberDisplay[] kidNumbers;

        public ObjectSequenceNumberDisplay cantarDisplay;
        public ObjectSequenceNumberDisplay referenceDisplay;


        public SimpleCalcGenerator calcGen;

        SimpleCalc[] multiplications;
        Randomizer objectRandom;

        bool canClick;
        SimpleCalc currentCalc;
        [ReadOnly]
        public int asked;

        public ParticleSystemCleaner goodEffectPrefab;

        FadeScreen fScreen;

        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;

        public void Start() {
            EduUtils.Sound.SoundManager.reset();
            goodFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(badFXClip, "SFX");

            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");

            objectRandom = new Randomizer(objectsOnCantar.children);

            calcGen.Configure();

            multiplications = new SimpleCalc[objectsOnCantar.children.Length];

            // When a generated calculation repeats an existing first term, i is decremented so the
            // same slot is generated again.
            for(int i = 0; i < objectsOnCantar.children.Length; i++) {
                var newCalc = calcGen.GenerateCalc(true);
                bool changeCalc = true;
                foreach(var calc in multiplications) {
                    if(calc != null && changeCalc && calc.FirstTerm == newCalc.FirstTerm) {
                        changeCalc = false;
                        i--;
                    }
                }

                if(changeCalc) {
                    this.multiplications[i] = newCalc;
                }
            }

            // Sorts by first term in ascending order, so first terms 5, 2, 8 become 2, 5, 8 and
            // object child 0 gets the calculation whose first term is 2.
            System.Array.Sort(multiplications, calcCompare);

            foreach(var kid in this.kids) {
                kid.gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += doKidClick;
            }

            AskQuestion();

        }

        void doKidClick(ObjectSequence target, MouseEventType type) {
            if(type == MouseEventType.MOUSE_UP) {
                if(!canClick) return;

                // kidNumbers runs parallel to kids, so a kid's position selects the number it
                // shows.
                var index = System.Array.IndexOf(kids, target);
                if(kidNumbers[index].currentNumber == currentCalc.getResult()) {
                    goodFXSoundClip.Play();

                    Debug.Log("Good click!");

                    RegisterAnswer(true, kidNumbers[index].currentNumber);

                    // Child 1 marks the chosen kid, and AskQuestion puts every kid back to child
                    // 0.
                    target.setCurrentChildIndex(1);
                    canClick = false;

                    StartCoroutine(DoGoodAnim());
                } else {
                    if(!IsUniqueBadAnswer(kidNumbers[index].currentNumber)) {
                        return;
                    }
                    badFXSoundClip.Play();
                    Debug.Log("Bad click!");
                    RegisterAnswer(false, kidNumbers[index].currentNumber);
                }
            }
        }

        System.Collections.IEnumerator DoGoodAnim() {

            cantarDisplay.gameObject.SetActive(true);

            Instantiate(goodEffectPrefab, cantarDisplay.transform.position, Quaternion.identity);

            yield return new WaitForSeconds(1.5f);

            // asked is incremented in AskQuestion, so this count includes the question just
            // answered.
            if(asked < toAsk) {
                fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
                yield return new WaitForSeconds(FADE_IN_OUT_DURATION);
                AskQuestion();
            } else {
                Debug.Log("end game");
                die();
            }

        }

        int calcCompare(SimpleCalc x, SimpleCalc y) {

            // Nulls sort before any calculation. Otherwise the difference of the first terms gives
            // ascending order, so 2 against 5 gives -3.
            if(x == null && y == null) {
                return 0;
            } else if(x == null || y == null) {
                if(x == null && y != null) {
                    return -1;
                } else {
                    return 1;
                }
            } else {
                return x.FirstTerm - y.FirstTerm;
            }

        }

        void AskQuestion() {
            cantarDisplay.gameObject.SetActive(false);
            int index = objectRandom.getRandom(false);

            currentCalc = multiplications[index];

            this.objectsOnCantar.setCurrentChildIndex(index);
            // The nested sequence is offset by one from the second term: a SecondTerm of 4 selects
            // child 3.
            this.objectsOnCantar.GetCurrentSavedComponent<ObjectSequence>().setCurrentChildIndex(currentCalc.SecondTerm - 1);

            referenceObject.setCurrentChildIndex(index);

            referenceDisplay.setNumber(currentCalc.FirstTerm);

            // The correct product is added to the close numbers and the list is shuffled. The loop
            // reads randomList by kid index, so the list needs at least as many entries as
            // kidNumbers.
            var randomList = SimpleCalcGenerator.GenerateCloseNumbers(currentCalc.getResult(), calcGen.resultRange, 2);

            randomList.Add(currentCalc.getResult());

            ArrayUtils.randomizeList(ref randomList);

            for(int i = 0; i < kidNumbers.Length; i++) {
                this.kidNumbers[i].setNumber(randomList[i]);
                kids[i].setCurrentChildIndex(0);
            }

            canClick = true;

            // The scale display gets its number now but stays hidden until DoGoodAnim activates
            // it.
            this.cantarDisplay.setNumber(currentCalc.getResult());
            asked++;

            RegisterQuestion();

            Debug.Log(currentCalc);
        }
    }
}
