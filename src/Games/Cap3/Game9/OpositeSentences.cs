/*
 * Shows one randomly chosen sentence with one part hidden, and three buttons offering variants of
 * that part in shuffled order. A button is correct when its inner sequence shows child 0. A
 * correct click moves it onto the sentence's gap, fades the screen, restores the buttons and asks
 * again, until toAsk questions have been asked. canClick locks input from a correct click until
 * the next question.
 */
using UnityEngine;
using EduUtils.GameUtil;
using MathUtil;
using DG.Tweening;
using EduUtils.Sound;
using UnityEngine.UI;
using DG.Tweening.Plugins;
using EduUtils.Events;
using EduUtils.Visual;
using System.Collections.Generic;
using System.Collections;
using EduUtils.Common;
using EduUtils.Visual.FadeScreen;

namespace Games.Cap3.Game9
{
	public class OpositeSentences : Clasa2MainGameScript<ObjectSequence>
	{
		public int toAsk = 5;

		public AudioClip goodFXClip;
		public AudioClip badFXClip;

		public ObjectSequence sentences;
		public ObjectSequence[] buttons;

		public Randomizer sentenceRandom;

		[ReadOnly]
		public int asked;

		private bool canClick;

		private int sentenceIndex;

		private FadeScreen fScreen; 

		/// <summary>
		/// Filled in Start in the same order as buttons, so DoGoodAnim can restore each button by
		/// index.
		/// </summary>
		private List<Vector3> originalButtonPositions = new List<Vector3>();

		private SoundClip goodFXSoundClip;
		private SoundClip badFXSoundClip;


		// Use this for initialization
		void Start ()
		{
			SoundManager.reset ();
			goodFXSoundClip = SoundManager.getInstance ().addSound (goodFXClip, "SFX");
			badFXSoundClip = SoundManager.getInstance ().addSound (badFXClip, "SFX");

			fScreen = FadeScreen.CreateFadeScreen (FadeState.INVISIBLE, "foreground9");

			sentenceRandom = new Randomizer (sentences.children, false);

			for (int i = 0; i < buttons.Length; i++)
			{
				ObjectSequence button = buttons [i];

				button.gameObject.GetOrAddComponent<SequenceMouseEvent> ().MouseEvent += ButtonClick;

				originalButtonPositions.Add (button.transform.position);
			}

			AskQuestion ();

		}

		void ButtonClick (ObjectSequence target, MouseEventType type)
		{
			if (type == MouseEventType.CLICK)
			{
				if (canClick)
				{
					// Option 0 is always the correct one; AskQuestion shuffles which button shows
					// it.
					if (target.GetCurrentSavedComponent<ObjectSequence> ().CurrentChildIndex == 0)
					{
						RegisterAnswer (true, target);

						StartCoroutine (DoGoodAnim (target));

						canClick = false;

						Debug.Log ("Good click");

						goodFXSoundClip.Play ();
					}
					else
					{

						if (IsUniqueBadAnswer (target))
						{
							RegisterAnswer (false, target);
							Debug.Log ("Bad click");
							badFXSoundClip.Play ();
						}
					}
				}
			}
		}

		private IEnumerator DoGoodAnim (ObjectSequence target)
		{
			// The first child of the current sentence marks the gap the correct button moves onto.
			Vector3 goodPosition = sentences.CurrentChild.transform.GetChild (0).transform.position;

			target.transform.DOMove (goodPosition, 0.5f).SetEase (Ease.Linear);

			yield return new WaitForSeconds (1f);

			fScreen.FadeInOut (FADE_IN_OUT_DURATION, FADE_TARGET);

			yield return new WaitForSeconds (FADE_IN_OUT_DURATION);

			// reset buttons pos
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons [i].transform.position = originalButtonPositions [i];
			}


			// asked is counted in AskQuestion, so with toAsk 5 the game ends right after the fifth
			// correct answer.
			if (asked >= toAsk)
			{
				Debug.Log ("end game!");

				fScreen.KillFade (FadeState.VISIBLE);

				die ();
			}
			else
			{
				AskQuestion ();
			}

		}


		private void AskQuestion ()
		{

			sentenceIndex = sentenceRandom.getRandom (false);

			sentences.setCurrentChildIndex (sentenceIndex);

			// The sentence's own inner sequence is set to the same index and to option 0, then its
			// current child is hidden, leaving the gap that the correct button fills.
			ObjectSequence sentenceSequence = sentences.CurrentChild.transform.GetChild (0).GetComponent<ObjectSequence> ();
			sentenceSequence.setCurrentChildIndex (sentenceIndex);
			sentenceSequence.GetCurrentSavedComponent<ObjectSequence> ().setCurrentChildIndex (0);

			sentenceSequence.enabled = false;
			sentenceSequence.CurrentChild.SetActive (false);


			// buttons[i] shows option positions[i], so exactly one button shows option 0, and
			// buttons must have no more than three entries.
			int[] positions = new int[]{ 0, 1, 2 };

			ArrayUtils.randomize (ref positions);

			for (int i = 0; i < buttons.Length; i++)
			{
				buttons [i].setCurrentChildIndex (sentenceIndex);

				buttons [i].GetCurrentSavedComponent<ObjectSequence> ().setCurrentChildIndex (positions [i]);


			}

			canClick = true;

			asked++;

			RegisterQuestion (false);

		}


	}
}
