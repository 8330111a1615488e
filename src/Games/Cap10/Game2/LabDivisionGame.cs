/*
 * Runs a division question loop. Each question shows a generated calculation's terms, one test
 * tube for each unit of the second term, and a filled glass, and the player types a number and
 * presses the check button. A correct value locks input, swaps in the empty glass, advances every
 * tube's sequence by the answer and plays effects. It then either fades to the next question or
 * ends the game once toAsk questions have been asked. Wrong values clear the typer, and they are
 * registered only when IsUniqueBadAnswer accepts them.
 */
using UnityEngine;
using EduUtils.Visual;
using EduUtils.Events;
using MathUtil;
using EduUtils.GameUtil;
using EduUtils.Visual.FadeScreen;
using EduUtils.Sound;

namespace Games.Cap10.Game2 {
    public class LabDivisionGame : Clasa2MainGameScript<int> {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public SimpleCalcGenerator calcGen;

        public ObjectSequence[] eprobete;

        public ObjectSequence bigGlass;
        public ObjectSequence bigEmptyGlass;

        public ObjectSequenceNumberDisplay firstTerm;
        public ObjectSequenceNumberDisplay firstTermOnGlass;
        public ObjectSequenceNumberDisplay secondTerm;

        public MathKeyboard keyboard;
        public MathNumberTyper typer;

        public GameObject checkBtn;

        public ParticleSystemCleaner goodEffectPrefab;

        public int toAsk = 7;
        [ReadOnly]
        public int asked;

        FadeScreen fScreen;

        SimpleCalc currentCalc;
        bool canClick;

        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;

        /// <summary>
        /// Order matters here: the sound manager is reset before the clips are added, and calcGen
        /// is configured before AskQuestion generates the first calculation.
        /// </summary>
        void Start() {
            EduUtils.Sound.SoundManager.reset();
            goodFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(badFXClip, "SFX");

            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");

            calcGen.Configure();
            checkBtn.gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += doCheckMarkClick;

            AskQuestion();
        }

        void doCheckMarkClick(GameObject target, MouseEventType type) {
            if (type == MouseEventType.MOUSE_UP && canClick)
            {
                int answer = typer.Value;

                if(answer == currentCalc.getResult())
                {
                    RegisterAnswer(true, answer);

                    canClick = false;
                    typer.canType = false;

                    StartCoroutine(DoGoodAnim(answer));
                    goodFXSoundClip.Play();
                } else {
                    // A repeated wrong value returns early, so it stays typed and is not
                    // registered.
                    if(!IsUniqueBadAnswer(answer)) {
                        return;
                    }
                    typer.Clear();

                    Debug.Log("bad click");
                    badFXSoundClip.Play();

                    RegisterAnswer(false, answer);
                }
            }
        }

        System.Collections.IEnumerator DoGoodAnim(int answer) {
            bigGlass.gameObject.SetActive(false);
            bigEmptyGlass.gameObject.SetActive(true);
            foreach(var epruvete in eprobete) {
                // Each tube moves forward by the answer from the base index set in AskQuestion, so
                // a base of 11 and an answer of 4 gives child 15.
                epruvete.setCurrentChildIndex((int)epruvete.CurrentChildIndex + answer);

                if(epruvete.gameObject.activeInHierarchy) {
                    Instantiate(goodEffectPrefab, epruvete.transform.position, Quaternion.identity);
                }
            }

            yield return new WaitForSeconds(2f);
            // asked already counts the question just answered, so with toAsk 7 the seventh correct
            // answer ends the game.
            if(asked < toAsk) {
                fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
                yield return new WaitForSeconds(FADE_IN_OUT_DURATION);
                AskQuestion();
            } else {
                Debug.Log("end game");
                die();
            }
        }

        void AskQuestion() {
            typer.Clear();
            bigGlass.gameObject.SetActive(true);
            bigEmptyGlass.gameObject.SetActive(false);
            currentCalc = calcGen.GenerateCalc(true);

            Debug.Log(currentCalc);

            firstTerm.setNumber(currentCalc.FirstTerm);
            firstTermOnGlass.setNumber(currentCalc.FirstTerm);
            secondTerm.setNumber(currentCalc.SecondTerm);

            this.bigGlass.setRandomCurrentChildIndex();
            // The empty glass copies the full glass's random variant, so the swap in DoGoodAnim
            // keeps the same look.
            this.bigEmptyGlass.setCurrentChildIndex(this.bigGlass.CurrentChildIndex);

            for(int i = 0; i < eprobete.Length; i++) {
                // Only the first SecondTerm tubes are shown, so a second term of 3 activates tubes
                // 0 to 2. Each tube starts at child 0 when the glass shows its first variant, and
                // at child 11 otherwise.
                eprobete[i].gameObject.SetActive(i < currentCalc.SecondTerm);
                eprobete[i].setCurrentChildIndex(this.bigGlass.CurrentChildIndex == 0 ? 0 : 11);
            }

            typer.canType = true;
            canClick = true;
            asked++;
            RegisterQuestion();
        }
    }
}
