/*
 * Runs a counting quiz in which the player types, one shape type at a time, how many of each shape
 * a randomly chosen figure contains. Start picks a figure variant and reads its Buratino counts,
 * then StartFilling opens the first question by moving the highlight and enabling one check
 * button. Keypad presses build the number on the current display, and a check click compares it
 * with the count at currentShapeIndex. A correct answer waits one second in DoGoodDelay, advances
 * the index and calls StartFilling again, which ends the game once every display has been
 * answered. The canType flag gates both input paths between these steps.
 */
using System.Collections;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using MathUtil;
using UnityEngine;

namespace Games.Cap1.Game4
{
	public class BuratinoShapeCounterGame : Clasa2MainGameScript<int>
	{
		public AudioClip clickFXClip;
		public AudioClip goodFXClip;
		public AudioClip badFXClip;
		public ObjectSequence buratino;
		public ObjectSequence highlight;
		public ObjectSequenceNumberDisplay[] shapeDisplays;
		public GameObject[] checkButtons;
		public MathKeyboard keyboard; 
			
		private Buratino currentDummy;
		
		private int currentShapeIndex;

		private bool canType;
		
		private SoundClip goodFXSoundClip;
		private SoundClip badFXSoundClip;
		private SoundClip clickFXSoundClip;

		void Start()
		{
			SoundManager.reset();
			goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
			badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
			clickFXSoundClip = SoundManager.getInstance().addSound(clickFXClip, "SFX");
			
			buratino.setRandomCurrentChildIndex();

			// The counts come from the child that was just picked at random, so this must follow
			// setRandomCurrentChildIndex.
			currentDummy = buratino.GetCurrentSavedComponent<Buratino>();

			foreach (var display in shapeDisplays)
			{
				display.setNumber(0);
				display.gameObject.SetActive(false);
			}

			foreach (var button in checkButtons)
			{
				// Every check button shares one handler; it always checks the display at
				// currentShapeIndex, whichever button fired.
				button.GetOrAddComponent<MouseEventSystem>().MouseEvent += doCheckClick;
				button.SetActive(false);
			}

			Debug.Log(currentDummy.shapeCount.ArrayToString());
			StartFilling();
			
			keyboard.MathKeyPressed += Keyboard_MathKeyPressed;
		}

		private void doCheckClick(GameObject target, MouseEventType type)
		{
			// Clicks are ignored while the one-second pause after a correct answer runs, so a
			// double click cannot register the same answer twice.
			if(type != MouseEventType.CLICK || canType == false) return;
			 // can prevents the flows at the end of the game.
			if (shapeDisplays[currentShapeIndex].currentNumber == currentDummy.shapeCount[currentShapeIndex])
			{
				goodFXSoundClip.Play();
				Debug.Log("Good answer");
				RegisterAnswer(true, shapeDisplays[currentShapeIndex].currentNumber);
				canType = false;
				StartCoroutine(DoGoodDelay());
			}
			else
			{
				// Only a wrong value not yet registered is recorded and cleared; repeating the
				// same wrong value changes nothing.
				if (IsUniqueBadAnswer(shapeDisplays[currentShapeIndex].currentNumber))
				{
					RegisterAnswer(false, shapeDisplays[currentShapeIndex].currentNumber);
					Debug.Log("bad answer!");
					// Child 2 of the highlight marks a wrong answer, and resetHighlight returns it
					// to child 0 after half a second.
					highlight.setCurrentChildIndex(2);
					StartCoroutine(resetHighlight());
					shapeDisplays[currentShapeIndex].setNumber(0);
					shapeDisplays[currentShapeIndex].gameObject.SetActive(false);
					badFXSoundClip.Play();
				}
			}
		}

		IEnumerator DoGoodDelay()
		{
			highlight.setCurrentChildIndex(1);
			yield return new WaitForSeconds(1);
			currentShapeIndex++;
			StartFilling();
		}

		IEnumerator resetHighlight()
		{
			yield return new WaitForSeconds(0.5f);
			// A correct answer inside that half second switches the highlight to child 1, so the
			// reset only applies while the wrong-answer state is still shown.
			if (highlight.CurrentChildIndex == 2)
			{
				highlight.setCurrentChildIndex(0);
			}
		}

		private void Keyboard_MathKeyPressed(MathKeyType keyType, int keyValue, GameObject key)
		{
			if(canType ==false) return;
			clickFXSoundClip.Play();
			if (keyType == MathKeyType.NUMBER)
			{
				// Only values 0 to 8 take another digit, so at most two digits fit: typing 4 then
				// 7 gives 4 * 10 + 7 = 47.
				if (shapeDisplays[currentShapeIndex].currentNumber < 9)
				{
					shapeDisplays[currentShapeIndex]
						.setNumber(shapeDisplays[currentShapeIndex].currentNumber * 10 + keyValue);
					shapeDisplays[currentShapeIndex].gameObject.SetActive(true);
				}
			}
			else if (keyType == MathKeyType.CLEAR)
			{
				// A single digit is cleared by hiding the display and zeroing it, rather than by
				// taking a remainder.
				if (shapeDisplays[currentShapeIndex].currentNumber < 10)
				{
					shapeDisplays[currentShapeIndex].gameObject.SetActive(false);
					shapeDisplays[currentShapeIndex].setNumber(0);
				}
				else
				{
					// Removes the leading digit: for 47, divider is 10 and 47 % 10 leaves 7.
					var divider = (int) Mathf.Pow(10, shapeDisplays[currentShapeIndex].currentNumber.ToString().Length - 1);
					shapeDisplays[currentShapeIndex].setNumber(shapeDisplays[currentShapeIndex].currentNumber % divider);

				}
			}
		}

		/// <summary>
		/// Each call asks one question; currentShapeIndex must be advanced before calling it again.
		/// </summary>
		private void StartFilling()
		{
			// end game!
			if (currentShapeIndex >= shapeDisplays.Length)
			{
				Debug.Log("end game!");
				die();
				return;
			}
			foreach (var button in checkButtons)
			{
				button.SetActive(false);
			}
			
			highlight.setCurrentChildIndex(0);
			// The highlight sits on the display's parent, which frames both the display and its
			// shape.
			highlight.transform.position = shapeDisplays[currentShapeIndex].transform.parent.position;
			checkButtons[currentShapeIndex].SetActive(true);
			canType = true;
			RegisterQuestion();
			

		}
	}
}
