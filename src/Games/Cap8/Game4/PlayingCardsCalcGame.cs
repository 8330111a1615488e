/*
 * Runs a typed-answer quiz. Each round shows the two terms of a generated calculation, and the
 * player enters the result on a MathKeyboard and presses a check button. Checking a right value
 * locks input and plays stars. When the particles end, the game either fades to the next round,
 * built at the fade's VISIBLE point, or ends after toAsk rounds. Wrong values are registered once
 * each and cleared.
 */
using DG.Tweening;
using EduUtils.Common;
using EduUtils.GameUtil;
using UnityEngine;
using MathUtil;
using EduUtils.Visual;
using EduUtils;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.Visual.FadeScreen;
namespace Games.Cap8.Game4
{
    public class PlayingCardsCalcGame : Clasa2MainGameScript<int>
    {
        public ParticleSystemEvent starsFX;
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public ObjectSequenceNumberDisplay firstTerm;
        public ObjectSequenceNumberDisplay secondTerm;
        public ObjectSequenceNumberDisplay resultTerm;
        public Blinker blinker;
        public GameObject checkButton;
        public MathKeyboard keyboard;
        public SimpleCalcGenerator calcGenerator;
        public int toAsk;
        public int asked;
        SimpleCalc _calc;
        public bool canType;
        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;

        private FadeScreen fScreen;

        // Use this for initialization
        public void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
            calcGenerator.Configure();
            // The first round is built before the keyboard, the check button and the fade screen
            // are hooked, and it counts as asked 1.
            CreateCalc();

            keyboard.MathKeyPressed += Keyboard_MathKeyPressed;
            checkButton.AddComponent<MouseEventSystem>().MouseEvent += DoCheck;
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            fScreen.FadeEvent += FScreen_FadeEvent;
        }

        private void FScreen_FadeEvent(FadeScreen target, FadeState state)
        {
            if (state == FadeState.VISIBLE)
                CreateCalc();
            if (state == FadeState.INVISIBLE)
                canType = true;
        }

        private void Keyboard_MathKeyPressed(MathKeyType keyType, int keyValue, GameObject key)
        {
            if (canType)
            {
                if (keyType == MathKeyType.NUMBER)
                {
                    // Each number key sets the result to its own value rather than appending, so
                    // pressing 1 then 2 shows 2.
                    resultTerm.setNumber(keyValue);
                    resultTerm.gameObject.SetActive(true);
                    // The blinker stops while a digit is shown. Clear hides the result at 0 and
                    // restarts the blinker.
                    blinker.blink = false;
                }
                else if (keyType == MathKeyType.CLEAR)
                {
                    resultTerm.setNumber(0);
                    resultTerm.gameObject.SetActive(false);
                    blinker.blink = true;
                }
            }
        }


        void DoCheck(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.CLICK && canType)
            {
                Debug.Log("Click");
                if (resultTerm.currentNumber == _calc.getResult())
                {
                    // Locking input blocks both keys and checks until CreateCalc or the fade's
                    // INVISIBLE event opens it again.
                    canType = false;
                    Debug.Log("GOOD!");
                    goodFXSoundClip.Play();
                    Instantiate(starsFX, Vector3.zero, transform.rotation).ParticleSystemDone += PlayingCardsCalcGame_ParticleSystemDone;
                    RegisterAnswer(true, resultTerm.currentNumber);
                }
                else
                {
                    Debug.Log("1");
                    if (IsUniqueBadAnswer(resultTerm.currentNumber))
                    {
                        RegisterAnswer(false, resultTerm.currentNumber);
                        // Only a newly registered wrong value is cleared. A repeated wrong value
                        // stays on screen and is not sounded again.
                        resultTerm.setNumber(0);
                        resultTerm.gameObject.SetActive(false);
                        Debug.Log("Bad answer!");
                        badFXSoundClip.Play();
                    }
                }
            }
        }
        void PlayingCardsCalcGame_ParticleSystemDone(ParticleSystemEvent target)
        {
            // CreateCalc counts each round, so with toAsk 5 the particle end after the fifth round
            // ends the game.
            if (asked >= toAsk)
            {
                Debug.Log("END GAME!");
                die();
            }
            else
            {
                fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
            }
        }
        public void CreateCalc()
        {
            _calc = calcGenerator.GenerateCalc(true);
            firstTerm.setNumber(_calc.FirstTerm);
            secondTerm.setNumber(_calc.SecondTerm);
            resultTerm.setNumber(0);
            resultTerm.gameObject.SetActive(false);
            // Typing opens as soon as the round is built, which during a fade happens at the
            // VISIBLE point, before the fade clears.
            canType = true;
            blinker.blink = true;
            asked++;
            RegisterQuestion(false);
            Debug.Log(_calc);
        }
    }
}
