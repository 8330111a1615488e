/*
 * Runs a typed-answer arithmetic quiz. CreateCalc asks the generator for a calculation, shows its
 * two terms and clears the result display. Keyboard presses then build the answer digit by digit
 * in resultTerm. The check button compares that number with the calculation's result. A match
 * plays a star effect; when the stars finish, the game either ends or reconfigures the generator
 * and starts a fade, and the fade's fully covered moment creates the next calculation. canType
 * gates the keyboard, the check button and the blinking cursor, and asked counts the calculations
 * created so far.
 */
using UnityEngine;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using MathUtil;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Sound;

namespace Games.Cap4.Game4
{
	public class SantaCalcGame : Clasa2MainGameScript<int>
	{
		public AudioClip goodFXClip;
        public AudioClip badFXClip;
		public AudioClip clickFXClip;

		public GameObject checkButton;
		public ParticleSystemCleaner starsFX;
		public Blinker[] numberBlinker;

		public SimpleCalcGenerator calcGenerator;
		public ObjectSequenceNumberDisplay firstTerm;
		public ObjectSequenceNumberDisplay secondTerm;
		public ObjectSequenceNumberDisplay resultTerm;
		public MathKeyboard keyboard;

		/// <summary>
		/// This is compared with asked only after a correct answer. With toAsk 5, the game ends
		/// when the fifth calculation is solved.
		/// </summary>
		public int toAsk;
		[ReadOnly]
		public int asked;
		public bool canType;

		private int currentTypingPosition;
		private SimpleCalc currentQuestion;

		private FadeScreen fScreen;

		private SoundClip goodFXSoundClip,badFXSoundClip,clickFXSoundClip;

		// Use this for initialization
		public void Start ()
		{
			SoundManager.reset ();
			goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip,"SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
			clickFXSoundClip = SoundManager.getInstance().addSound(clickFXClip, "SFX");

			fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE,"foreground9");
			fScreen.FadeEvent += new FadeScreen.FadeDeleage(FScreen_FadeEvent);

			keyboard.MathKeyPressed += Keyboard_MathKeyPressed;

			checkButton.AddComponent<MouseEventSystem>().MouseEvent+=DoCalcCheck;

			calcGenerator.Configure ();
			CreateCalc ();
		}

		private void DoCalcCheck(GameObject target,MouseEventType type) {
			if (type == MouseEventType.MOUSE_UP) {
                // A click during the win effect or a fade does nothing. This also stops a second
                // click on a correct answer from registering it twice.
                if (!canType) return;

				if (currentQuestion.getResult () == resultTerm.currentNumber) {
					goodFXSoundClip.Play ();
					RegisterAnswer(true, currentQuestion.getResult ());
                    canType = false;

					Instantiate (starsFX, Vector3.zero, transform.rotation).ParticleSystemDone+=SantaCalcGame_ParticleSystemDone;
				} else {
					// The typed digits are hidden and the display is zeroed, but canType stays
					// true so the child can retype at once. The answer is recorded and the buzz
					// plays only when IsUniqueBadAnswer accepts the typed number. ResetResult
					// changes only sprite alpha, so currentNumber is still intact when it is read.
					ResetResult ();
					if (IsUniqueBadAnswer (resultTerm.currentNumber))  {
						RegisterAnswer (false, resultTerm.currentNumber);
						badFXSoundClip.Play ();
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

		private void FScreen_FadeEvent (FadeScreen target, FadeState state)
		{
			if (state == FadeState.VISIBLE) {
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
				if (keyType == MathKeyType.NUMBER) {
					resultTerm.gameObject.SetActive (true);
					// Each new digit goes one decimal place higher, so digits are entered units
					// first: typing 4 then 2 gives 4 + 2×10 = 24.
					int n = keyValue * (int)Mathf.Pow (10, currentTypingPosition);
					// A digit that would make the answer 100 or more is dropped without moving the
					// cursor. For example, 5 typed after 24 would give 524.
					if (resultTerm.currentNumber + n >= 100) {
						return;
					}
					resultTerm.setNumber (resultTerm.currentNumber + n);
					int index;
					// Display slots run left to right, so typing position 0 (units) maps to slot
					// 2, position 1 (tens) to slot 1, and any higher position to slot 0.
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
					// Delete removes the most recently typed, highest digit. With 24 at position
					// 2, n is 10 and 24 % 10 leaves 4; at position 1, n is 1 and any number % 1 is
					// 0.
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

		/// <summary>
		/// This runs when the win star effect ends. If the game goes on, both trecere flags are set
		/// before Configure, so every calculation after the first is drawn with them on. The fade
		/// then leads to CreateCalc through FScreen_FadeEvent.
		/// </summary>
		private void SantaCalcGame_ParticleSystemDone(ParticleSystemEvent target)
		{
			if (asked >= toAsk) {
				Debug.Log ("Game Done!");
				die ();
			}
			else {
				calcGenerator.canHaveTrecere = true;
				calcGenerator.mustHaveTrecere = true;
				calcGenerator.Configure ();

				fScreen.FadeInOut (FADE_IN_OUT_DURATION, FADE_TARGET);
			}
		}

		/// <summary>
		/// Hides every digit sprite, inactive ones included, by zeroing alpha and keeping the
		/// colour.
		/// </summary>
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
			ResetResult ();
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
		/// The blinker at the current typing position keeps blinking while typing is allowed;
		/// positions past the array have no blinker.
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
