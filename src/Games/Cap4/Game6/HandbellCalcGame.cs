/*
 * Runs a typed-answer arithmetic quiz with a swinging bell and a physics ball. Keyboard presses
 * build the answer digit by digit in resultTerm, and the check button compares it with the
 * calculation's result. A correct answer plays stars and swings the bell. Only when the swing
 * finishes does rotateDone end the game or reconfigure the generator and start a fade. The fade's
 * covered moment stops and repositions the ball and creates the next calculation, and its clear
 * moment re-enables typing. canType gates input and the blinking cursor.
 */
using UnityEngine;
using MathUtil;
using EduUtils.Visual;
using EduUtils.GameUtil;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Visual.FadeScreen;
using EduUtils.Sound;

namespace Games.Cap4.Game6
{
	public class HandbellCalcGame : Clasa2MainGameScript<int>
	{
		public AudioClip goodFXClip;
        public AudioClip badFXClip;
		public AudioClip clickFXClip;
        public AudioClip bellFXClip;

		public GameObject checkButton;
		public ParticleSystemCleaner starsFX;
		public Blinker[] numberBlinker;
        public Transform bell;
        public Transform ball;

		public SimpleCalcGenerator calcGenerator;
		public ObjectSequenceNumberDisplay firstTerm;
		public ObjectSequenceNumberDisplay secondTerm;
		public ObjectSequenceNumberDisplay resultTerm;
		public MathKeyboard keyboard;

		public int toAsk;
		[ReadOnly]
		public int asked;
        public bool canType;

		private int currentTypingPosition;
		private SimpleCalc currentQuestion;

		private FadeScreen fScreen;

		private SoundClip goodFXSoundClip,badFXSoundClip,clickFXSoundClip,bellFXSoundClip;

		// Use this for initialization
		public void Start ()
		{
			SoundManager.reset ();
			goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip,"SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
			clickFXSoundClip = SoundManager.getInstance().addSound(clickFXClip, "SFX");
            bellFXSoundClip = SoundManager.getInstance().addSound(bellFXClip, "SFX");

			fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE,"foreground9");
			fScreen.FadeEvent += new FadeScreen.FadeDeleage(FScreen_FadeEvent);

			keyboard.MathKeyPressed += Keyboard_MathKeyPressed;

			checkButton.AddComponent<MouseEventSystem>().MouseEvent+=DoCalcCheck;

            ball.gameObject.AddComponent<ColliderEventSystem>().ColliderEntered+=OnBallHitBell;

			calcGenerator.Configure ();
			CreateCalc ();
		}

        /// <summary>
        /// Only contacts with colliders tagged "wall" count. The sound manager is cleaned up before
        /// the bell clip plays.
        /// </summary>
        private void OnBallHitBell(ColliderEventSystem eventTarget, Collider2D other) {
            if (other.tag == "wall") {
                SoundManager.getInstance().CleanUp();
                bellFXSoundClip.Play();
            }
        }

		private void DoCalcCheck(GameObject target,MouseEventType type) {
			if (type == MouseEventType.MOUSE_UP) {
                // Clicks during the bell swing or a fade are ignored, so a correct answer cannot
                // be registered twice.
                if (!canType) return;

				if (currentQuestion.getResult () == resultTerm.currentNumber) {
					goodFXSoundClip.Play ();
                    RegisterAnswer(true, currentQuestion.getResult ());
                    canType = false;
					Instantiate (starsFX,Vector3.zero,transform.rotation);
                    // The bell tilts to 20° for 0.75 s. A second tween then waits the same 0.75 s
                    // and swings it to -20° three times in yoyo fashion. When that ends, the bell
                    // is tweened upright while rotateDone advances the game, about 3 s after the
                    // click.
                    bell.DORotate(new Vector3(0, 0, 20), 0.75f).SetEase(Ease.InOutSine);
                    bell.DORotate(new Vector3(0, 0, -20), 0.75f).SetEase(Ease.InOutSine).SetDelay(0.75f).SetLoops(3,LoopType.Yoyo).OnComplete(() =>
                        {
                            bell.DORotate(new Vector3(0, 0, 0), 0.75f).SetEase(Ease.InOutSine);
                            rotateDone();
                        });
				} else {
					ResetResult ();
                    // The answer is recorded and buzzed only when IsUniqueBadAnswer accepts it.
                    // Typing stays enabled, so the child can retry at once from an empty display.
                    if (IsUniqueBadAnswer(resultTerm.currentNumber))
                    {
                        badFXSoundClip.Play();
                        RegisterAnswer(false,resultTerm.currentNumber);
                    }

					resultTerm.setNumber (0);
					resultTerm.gameObject.SetActive (false);
					currentTypingPosition = 0;
				}
				foreach (Blinker blinker in numberBlinker) {
					blinker.blink = false;
					blinker.blinkerRenderer.color = blinker.fullColor;
				}
			}
		}

        /// <summary>
        /// Called when the bell swing ends, at which point asked already includes the calculation
        /// just solved. If the game goes on, both trecere flags are set before Configure, so later
        /// calculations are drawn with them on.
        /// </summary>
        private void rotateDone()
        {
            if (asked >= toAsk)
            {
                Debug.Log("Game Done!");
                die();
            }
            else
            {
                // The digit sprites are hidden here because CreateCalc in this class does not hide
                // them itself.
                ResetResult();
                calcGenerator.canHaveTrecere = true;
                calcGenerator.mustHaveTrecere = true;
                calcGenerator.Configure();

                fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
            }
        }

		private void FScreen_FadeEvent (FadeScreen target, FadeState state)
		{
			
			if (state == FadeState.VISIBLE) {
                // The ball is stopped and moved back to a fixed start point while the screen is
                // covered, so each question begins with it at rest.
                Rigidbody2D rg2d = ball.GetComponent<Rigidbody2D>();
                rg2d.velocity = Vector2.zero;
                rg2d.angularVelocity = 0;
                ball.transform.position = new Vector3(-2.27f, -2.16f, 0f);
                CreateCalc();
                // CreateCalc allows typing; it stays locked until the screen clears.
                canType = false;
			}
			if (state == FadeState.INVISIBLE) {
				canType = true;
			}
		}

		private void Keyboard_MathKeyPressed (MathKeyType keyType, int keyValue, GameObject key)
		{
			if (canType) {
				clickFXSoundClip.Play ();
				// A digit adds nothing once every result slot is filled.
				if (keyType == MathKeyType.NUMBER && currentTypingPosition < resultTerm.numbers.Length) {
					resultTerm.gameObject.SetActive (true);
					// Each digit goes one decimal place higher, units first: typing 7 then 3 gives
					// 7 + 3×10 = 37.
					int n = keyValue * (int)Mathf.Pow (10, currentTypingPosition);
					resultTerm.setNumber (resultTerm.currentNumber + n);
					int index;
					// Display slots run left to right, so units fill slot 2, tens slot 1, and
					// anything higher slot 0.
					if (currentTypingPosition == 0) {
						index = 2;
					} else if (currentTypingPosition == 1) {
						index = 1;
					} else {
						index = 0;
					}
					resultTerm.numbers [index].gameObject.GetComponent<ObjectSequence>().CurrentChild.GetComponent<SpriteRenderer> ().DOFade (1, 0);

					if (currentTypingPosition < resultTerm.numbers.Length) {
						numberBlinker [currentTypingPosition].blink = false;
						numberBlinker [currentTypingPosition].blinkerRenderer.color = numberBlinker [currentTypingPosition].fullColor;
						currentTypingPosition++;
					}
				} else if (keyType == MathKeyType.DELETE && currentTypingPosition > 0) {
					// Delete drops the highest, most recent digit. For 37 at position 2, n is 10
					// and 37 % 10 leaves 7; at position 1, n is 1 and the result is 0.
					int n = (int)Mathf.Pow (10, currentTypingPosition - 1);
					resultTerm.setNumber (resultTerm.currentNumber % n);
					currentTypingPosition--;
					int index;
					if (currentTypingPosition == 0) {
						index = 2;
					} else if (currentTypingPosition == 1) {
						index = 1;
					} else {
						index = 0;
					}
					resultTerm.numbers [index].gameObject.GetComponent<ObjectSequence>().CurrentChild.GetComponent<SpriteRenderer> ().DOFade (0, 0);
					// With no digits left, the result display is hidden and zeroed.
					if (currentTypingPosition <= 0) {
						currentTypingPosition = 0;
						resultTerm.setNumber (0);
						resultTerm.gameObject.SetActive (false);
					}
					if (currentTypingPosition + 1 < numberBlinker.Length) {
						numberBlinker [currentTypingPosition+1].blink = false;
						numberBlinker [currentTypingPosition+1].blinkerRenderer.color = numberBlinker [currentTypingPosition].fullColor;
					}

				}
			}
		}

		private void ResetResult() {
			foreach (ObjectSequence os in resultTerm.numbers) {
				foreach (SpriteRenderer sp in	os.GetComponentsInChildren<SpriteRenderer> (true)) {
					Color tmp = sp.color;
					tmp.a = 0;
					sp.color = tmp;
				}
			}
		}

		private void CreateCalc() {
			currentQuestion = calcGenerator.GenerateCalc (true);

			firstTerm.currentNumber = currentQuestion.FirstTerm;
			secondTerm.currentNumber = currentQuestion.SecondTerm;
			resultTerm.currentNumber = currentQuestion.getResult ();
			resultTerm.gameObject.SetActive (false);
			resultTerm.setNumber (0);
			resultTerm.gameObject.SetActive (false);
			currentTypingPosition = 0;
			canType = true;
			asked++;

			RegisterQuestion (false);
			Debug.Log (currentQuestion);
		}

		/// <summary>
		/// The blinker at the current typing position blinks while input is allowed.
		/// </summary>
		public void Update() {
			if (canType) {
				if (currentTypingPosition < numberBlinker.Length) {
					numberBlinker [currentTypingPosition].blink = true;
				}
			}
		}
	}
}
