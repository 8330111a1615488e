/*
 * Runs a change-making round: an item with its price and a banknote in hand are shown, the player
 * builds the change in the drawer with the banknote controllers, and the check-mark button
 * confirms. Start wires every controller to this game's value check and click event, then draws
 * one price per item. AskQuestion zeroes the controllers and picks an item and a note.
 * DoCheckClick compares the drawer total with note minus price; a right answer plays an effect,
 * then either fades to the next question or ends after toAsk questions. CanClick gates the check
 * button and all controllers together.
 */
using System.Collections;
using System.Collections.Generic;
using EduUtils.Visual;
using EduUtils.GameUtil;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.Visual.FadeScreen;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Games.Cap10.Game6
{
	public class CashierGame : Clasa2MainGameScript<int>
	{
		public int toAsk = 5;

		public AudioClip goodFXClip, badFXClip;
		
		public BanknoteControler[] allControlers;

		public ObjectSequenceNumberDisplay cashDrawerNumberDisplay;

		public ObjectSequence items;

		public BanknoteRenderer noteInHand;

		public ObjectSequenceNumberDisplay itemPriceDisplay;

		public GameObject checkMarkButton;

		public List<int> itemValues;

		public ParticleSystemCleaner goodEffectPrefab;
		public Transform goodEffectTarget;

		[ReadOnly]
		public int asked;
		
		private Randomizer itemRandom;

		private int currentItemIndex;

		private bool canClick;

		private FadeScreen fScreen;
		
		/// <summary>
		/// The setter pushes the flag to every controller, so the controllers lock and unlock
		/// together with the check button.
		/// </summary>
		private bool CanClick
		{
			get { return canClick;}
			set
			{
				canClick = value;
				foreach (BanknoteControler controller in allControlers)
				{
					controller.canClick = canClick;
				}
			}
		}

		private SoundClip goodFXSoundClip, badFXSoundClip;
		
		private void Start()
		{
			SoundManager.reset();
			goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
			badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

			fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
			Randomizer itemValueRandom = new Randomizer(1, 450, false);
			itemRandom = new Randomizer(items.children);
			
			List<int> baseValues = new List<int>();
			foreach (BanknoteControler controller in allControlers)
			{
				controller.CheckValue = NewValueIsValid;
				controller.OperationClick += NoteControler_OperationClick;
				controller.canClick = false;
				controller.Init();

				baseValues.Add(controller.baseValue);
			}

			bool done = false;
			while (!done)
			{
				itemValueRandom.randomRule.Reset();
				itemValues = new List<int>();
				
				for (int i = 0; i < items.children.Length; i++)
				{
					int newValue = itemValueRandom.getRandom(false);
					// A price equal to any banknote's base value is redrawn; i-- repeats the same
					// slot.
					if (baseValues.Contains(newValue))
					{
						i--;
					}
					else
					{
						itemValues.Add(newValue);
					}
				}
				
				// After sorting, item index i gets the i-th lowest price.
				itemValues.Sort();

				// A set is kept only if cheapest and dearest differ by more than 200 and every
				// pair of neighbours differs by at least 5; e.g. sorted {10, 12, 300} is rejected
				// because 12 - 10 = 2.
				done = itemValues[itemValues.Count - 1] - itemValues[0] > 200;
				if (done)
				{
					for (int i = 1; i < itemValues.Count; i++)
					{
						if (itemValues[i] - itemValues[i - 1] < 5)
						{
							done = false;
						} 
					}
				}
			}

			checkMarkButton.gameObject.GetOrAddComponent<MouseEventSystem>()
				.MouseEvent += DoCheckClick;
			
			AskQuestion();
		}

		private void DoCheckClick(GameObject target, MouseEventType type)
		{
			if (type == MouseEventType.CLICK && CanClick)
			{
				// The right change is note minus price; e.g. a 100 note for a 37 item needs 63 in
				// the drawer.
				if (cashDrawerNumberDisplay.currentNumber == noteInHand.NoteValue - itemValues[currentItemIndex])
				{
					RegisterAnswer(true, cashDrawerNumberDisplay.currentNumber);
					CanClick = false;
					goodFXSoundClip.Play();
					StartCoroutine(DoGoodAnim());
				}
				else if (IsUniqueBadAnswer(cashDrawerNumberDisplay.currentNumber))
				{
					RegisterAnswer(false, cashDrawerNumberDisplay.currentNumber);

					Debug.Log("bad click!");
					badFXSoundClip.Play();
				}
			}
		}

		private IEnumerator DoGoodAnim()
		{
			Instantiate(goodEffectPrefab, goodEffectTarget.position, Quaternion.identity);
			yield return new WaitForSeconds(2f);
			// asked is increased in AskQuestion, so the game ends once toAsk questions have been
			// shown and the last one is answered.
			if (asked < toAsk)
			{
				fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
				yield return new WaitForSeconds(FADE_IN_OUT_DURATION);
				AskQuestion();
			}
			else
			{
				Debug.Log("end game");
				die();
			}
		}

		public void AskQuestion()
		{
			foreach (BanknoteControler controller in allControlers)
			{
				// DisplayTotal reads ActualValue, which is computed from currentCount, so the
				// drawer shows 0 at once; each controller's own digit is redrawn by its Update.
				controller.currentCount = 0;
			}

			DisplayTotal();
			
			currentItemIndex = itemRandom.getRandom();
			items.setCurrentChildIndex(currentItemIndex);
			// selectedIndexes collects the indexes of notes larger than the price, and the chosen
			// index is used directly as noteInHand's child index.
			int[] possibilities = {1, 5, 10, 50, 100, 200, 500};

			List<int> selectedIndexes = new List<int>();
			for (int i = 0; i < possibilities.Length; i++)
			{
				if (possibilities[i] > itemValues[currentItemIndex])
				{
					selectedIndexes.Add(i);
				}
			}

			
			// The note is the smallest larger one, or half the time the next; e.g. price 37 gives
			// 50 or 100.
			if(selectedIndexes.Count == 1)
				noteInHand.setCurrentChildIndex(selectedIndexes[0]);
			else
				noteInHand.setCurrentChildIndex(selectedIndexes[Random.Range(0f,1f) <= 0.5f ? 0 : 1]);
			
			itemPriceDisplay.setNumber(itemValues[currentItemIndex]);

			Debug.Log(noteInHand.NoteValue - itemValues[currentItemIndex]);
			CanClick = true;
			RegisterQuestion(false);
			asked++;
		}
		

		/// <summary>
		/// Only accepted changes redraw the drawer total.
		/// </summary>
		private void NoteControler_OperationClick(BanknoteControler target, bool isValidClick)
		{
			if (isValidClick)
			{
				DisplayTotal();
			}
			else
			{
				Debug.Log("Not controler invalid click!");
			}
		}

		private void DisplayTotal()
		{
			int total = 0;

			foreach (BanknoteControler controller in allControlers)
			{
				total += controller.ActualValue;
			}

			cashDrawerNumberDisplay.setNumber(total);
		}

		private bool NewValueIsValid(int newValue, BanknoteControler targetControler)
		{
			int total = 0;

			foreach (BanknoteControler controller in allControlers)
			{
				total += controller != targetControler ? controller.ActualValue : newValue;
			}

			// Caps the drawer total at 999; e.g. others holding 950 plus a proposed 100 gives
			// 1050, which is rejected.
			if (total > 999)
			{
				return false;
			}

			return true;
		}
	}
}
