/*
 * Runs a truck arithmetic round. CreateCalc shows a generated calculation, spawns a truck and
 * drives it, and typing opens when the truck raises its first-point or back-point event. Keypad
 * digits build the answer in resultTerm from the units digit up, and the check button compares it
 * with the result. After either outcome the truck gets extra torque and double speed; a wrong
 * answer also clears the entry and enables badPoint. At the truck's end event the game dies after
 * toAsk calculations, or it reconfigures the generator and fades, and the fade's INVISIBLE event
 * creates the next calculation.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using MathUtil;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Games.Cap3.Game10
{
    public class TruckCalcGame : Clasa2MainGameScript<int>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public BornaRenderer bornaRenderer;
        public GameObject checkButton;
        public Truck truck;
        public ParticleSystemCleaner starsFX;

        public Blinker[] numberBlinker;

        public GameObject badPoint;
        public GameObject backPoint;

        public SimpleCalcGenerator calcGenerator;
        public ObjectSequenceNumberDisplay firstTerm, secondTerm, resultTerm;
        public MathKeyboard keyboard;

        /// <summary>
        /// Torque and speed for each spawned truck's first move. After a checked answer the truck
        /// moves with rampTorque added and maxSpeed doubled.
        /// </summary>
        public float maxTruckTorque;
        public float rampTorque;
        public float maxSpeed;

        public int toAsk;

        [ReadOnly]
        public int asked;
        /// <summary>
        /// Gates keypad input, the check button and the blinking cursor. The truck's first-point
        /// and back-point events set it, and each check clears it.
        /// </summary>
        public bool canType;

        /// <summary>
        /// Number of digits typed so far. It is also the power of ten for the next digit and the
        /// index of the blinker to flash.
        /// </summary>
        private int currentTypingPosition;

        private SimpleCalc currentQuestion;
        private FadeScreen fScreen;

        private Truck currentTruck;

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;

        public void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            fScreen.FadeEvent += FScreen_FadeEvent;
            keyboard.MathKeyPressed += Keyboard_MathKeyPressed;
            checkButton.AddComponent<MouseEventSystem>().MouseEvent += DoCalcCheck;

            calcGenerator.Configure();
            CreateCalc();
        }

        private void DoCalcCheck(GameObject target, MouseEventType type)
        {
            if(type == MouseEventType.MOUSE_UP)
            {
                if (!canType)
                    return;
                // resultTerm.currentNumber holds the typed value built by Keyboard_MathKeyPressed.
                if (currentQuestion.getResult() == resultTerm.currentNumber)
                {
                    foreach (var blinker in numberBlinker)
                    {
                        blinker.blink = false;
                        blinker.blinkerRenderer.color = blinker.fullColor;
                    }
                    goodFXSoundClip.Play();
                    RegisterAnswer(true, currentQuestion.getResult());
                    canType = false;
                    Instantiate(starsFX, Vector3.zero, transform.rotation);
                    currentTruck.Move(maxTruckTorque + rampTorque, maxSpeed + maxSpeed);
                }
                else
                {
                    // A wrong answer still sends the truck on, but with badPoint active. When the
                    // truck raises OnBadPointTriggered, backPoint is enabled instead, and
                    // OnBackPointTriggered reopens typing.
                    canType = false;
                    badPoint.SetActive(true);
                    currentTruck.Move(maxTruckTorque + rampTorque, maxSpeed + maxSpeed);
                    // Clearing the entry lets the player type from the units digit again.
                    resultTerm.setNumber(0);
                    resultTerm.gameObject.SetActive(false);
                    currentTypingPosition = 0;
                    RegisterAnswer(false, currentQuestion.getResult());
                    badFXSoundClip.Play();

                    // Hides every digit sprite, so each digit's fade-in on typing starts from
                    // invisible.
                    foreach (var sprite in resultTerm.GetComponentsInChildren<SpriteRenderer>(true))
                    {
                        var color = sprite.color;
                        color.a = 0.0f;
                        sprite.color = color;
                    }
                }

                foreach (var blinker in numberBlinker)
                {
                    blinker.blink = false;
                    blinker.blinkerRenderer.color = blinker.fullColor;
                }

            }
        }

        private void FScreen_FadeEvent(FadeScreen target, FadeState state)
        {
            if (state == FadeState.INVISIBLE)
            {
                // Digit sprites are hidden before the new calculation, so only typed digits
                // reappear.
                foreach (var sprite in resultTerm.GetComponentsInChildren<SpriteRenderer>(true))
                {
                    var color = sprite.color;
                    color.a = 0.0f;
                    sprite.color = color;
                }

                CreateCalc();
            }

        }

        private void Keyboard_MathKeyPressed(MathKeyType keyType, int keyValue, GameObject key)
        {
            if (!canType)
                return;
            // A digit key adds nothing once every slot is filled.
            if (keyType == MathKeyType.NUMBER && currentTypingPosition < resultTerm.numbers.Length)
            {
                resultTerm.gameObject.SetActive(true);
                // The n-th typed digit is multiplied by 10^n, so digits fill from the units up;
                // for example, typing 5 then 3 gives 5 + 30 = 35.
                var number = keyValue * (int)Mathf.Pow(10f, currentTypingPosition);
                resultTerm.setNumber(resultTerm.currentNumber + number);
                int slotIndex;
                // Position 0 (units) maps to the rightmost slot 2, tens to slot 1, and hundreds to
                // slot 0.
                if (currentTypingPosition == 0)
                    slotIndex = 2;
                else if (currentTypingPosition == 1)
                    slotIndex = 1;
                else
                    slotIndex = 0;
               // A zero-duration fade makes that digit's sprite visible at once.
               resultTerm.numbers[slotIndex].GetComponent<ObjectSequence>().CurrentChild.GetComponent<SpriteRenderer>().DOFade(1f, 0.0f);

                if (currentTypingPosition < resultTerm.numbers.Length)
                {
                    // Stops the cursor on the slot just filled; Update then starts blinking the
                    // next one.
                    numberBlinker[currentTypingPosition].blink = false;
                    numberBlinker[currentTypingPosition].blinkerRenderer.color = numberBlinker[currentTypingPosition].fullColor;

                    currentTypingPosition++;
                }
            }
            else if (keyType == MathKeyType.BACKSPACE)
            {
                if (currentTypingPosition <= 0)
                    return;
                // Taking the remainder modulo 10^(n-1) removes the last typed, highest digit; for
                // example, with 35 at position 2, 35 % 10 = 5.
                var divisor = (int)Mathf.Pow(10f, currentTypingPosition - 1);
                resultTerm.setNumber(resultTerm.currentNumber % divisor);
                // The erased digit was typed at the position before this one.
                int slotIndex;
                if (currentTypingPosition == 1)
                    slotIndex = 2;
                else if (currentTypingPosition == 2)
                    slotIndex = 1;
                else
                    slotIndex = 0;
                resultTerm.numbers[slotIndex].GetComponent<ObjectSequence>().CurrentChild.GetComponent<SpriteRenderer>().DOFade(0.0f, 0.0f);
                currentTypingPosition--;
                // With no digits left, the display is hidden and reset to 0.
                if(currentTypingPosition <= 0)
                {
                    currentTypingPosition = 0;
                    resultTerm.setNumber(0);
                    resultTerm.gameObject.SetActive(false);
                }

                // Stops the blinker one slot after the cursor, which Update was flashing before
                // the backspace.
                if(currentTypingPosition+1 < numberBlinker.Length)
                {
                    numberBlinker[currentTypingPosition + 1].blink = false;
                    numberBlinker[currentTypingPosition + 1].blinkerRenderer.color = numberBlinker[currentTypingPosition].fullColor;
                }

            }
        }

        private void CreateCalc()
        {
            // Uses the generator's current settings, which CurrentTruck_OnTruckEndReached changes
            // after the first truck.
            currentQuestion = calcGenerator.GenerateCalc(true);
            firstTerm.currentNumber = currentQuestion.FirstTerm;
            secondTerm.currentNumber = currentQuestion.SecondTerm;
            resultTerm.currentNumber = currentQuestion.getResult();
            resultTerm.gameObject.SetActive(false);
            // resultTerm starts at 0 and stays hidden until the first digit is typed.
            resultTerm.setNumber(0);
            resultTerm.gameObject.SetActive(false);
            currentTypingPosition = 0;
            // asked counts calculations created; the end check runs only when a truck reaches its
            // end.
            asked++;
            RegisterQuestion(false);
            Debug.Log(currentQuestion);

            bornaRenderer.RenderNumbers(firstTerm.currentNumber, secondTerm.currentNumber);

            //create truck

            currentTruck = Instantiate(truck);
            currentTruck.Move(maxTruckTorque, maxSpeed);
            currentTruck.OnTruckEndReached += CurrentTruck_OnTruckEndReached;
            currentTruck.OnFirstPointReached += CurrentTruck_OnFirstPointReached;
            currentTruck.OnBadPointTriggered += CurrentTruck_OnBadPointTriggered;
            currentTruck.OnBackPointTriggered += CurrentTruck_OnBackPointTriggered;

        }

        private void CurrentTruck_OnBackPointTriggered()
        {
            backPoint.SetActive(false);
            canType = true;
        }

        private void CurrentTruck_OnBadPointTriggered()
        {
            backPoint.SetActive(true);
            badPoint.SetActive(false);
        }

        private void CurrentTruck_OnFirstPointReached()
        {
            canType = true;
        }

        private void CurrentTruck_OnTruckEndReached()
        {
            Debug.Log("Truck reached end point!");
            if (asked >= toAsk)
            {
                Debug.Log("Game Done!");
                die();
                return;
            }
            // Calculations after the first must have trecere, set on the generator before it is
            // reconfigured.
            calcGenerator.canHaveTrecere = true;
            calcGenerator.mustHaveTrecere = true;
            calcGenerator.Configure();
            // The next calculation is created in FScreen_FadeEvent when the fade reaches
            // INVISIBLE.
            fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
        }

        public void Update()
        {
            // Flashes the slot for the next digit while typing is open and a slot remains.
            if (canType && currentTypingPosition < numberBlinker.Length)
                numberBlinker[currentTypingPosition].blink = true;
        }
    }
}
