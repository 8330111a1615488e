/*
 * Runs rounds of synonym matching. Two bubbles, pic and poc, each show a word, and each has a
 * partner bubble holding that word's hidden synonym. Up to four answer buttons show both synonyms
 * plus distractors of the same word type. The player must click pic's synonym first and then
 * poc's, and a blinking marker shows the current step. Each correct click flies the button to the
 * marker and reveals the synonym. The second correct click spawns a stars effect; when it
 * finishes, the buttons slide back, and once they are home the next round starts, or the game ends
 * after toAsk rounds.
 */
using UnityEngine;

using EduUtils.GameUtil;
using MathUtil;
using DG.Tweening;
using EduUtils.Sound;
using UnityEngine.UI;
using DG.Tweening.Plugins;
using System.Collections.Generic;
using System.Linq;
using EduUtils.Events;
using System.Collections;
using EduUtils.Common;
using EduUtils.Visual;


namespace Games.Cap3.Game8
{
	/// <summary>
	/// Tags a word sprite with its part of speech, so distractors can be chosen with the same type
	/// as the asked word.
	/// </summary>
	public class WordType : MonoBehaviour
	{
		public enum Type
		{
			ADJECTIV,
			SUBSTANTIV,
			VERB
		}

		public Type type;

	}

	public class SynonymyTypeGame : Clasa2MainGameScript<ObjectSequence>
	{
		[Header ("References")]
		public AudioClip goodFXClip;
		public AudioClip badFXClip;

		public SpriteRenderer[] blinkRenderers;

		public ParticleSystemCleaner starsFX; 

		public ObjectSequence[] pic_ric_bubbleSequence;
		public ObjectSequence[] poc_roc_bubbleSequence;
		public ObjectSequence[] answerButtonsSequences;

		/// <summary>
		/// One on-screen slot per answer button, indexed like answerButtonsSequences, so that array
		/// must hold no more than four entries.
		/// </summary>
		public readonly Vector3[] answerScreenPositions = {
			new Vector3 (-7.2f, -4.2f, 0f),
			new Vector3 (-2.44f, -4.2f, 0f),
			new Vector3 (2.32f, -4.2f, 0f),
			new Vector3 (7.08f, -4.2f, 0f)
		};

		/// <summary>
		/// Captured in Start; used to rewind the buttons and to detect when they have arrived back.
		/// </summary>
		private Vector3[] answerStartPositions;


		[Header ("Settings")]
		public int toAsk;

		[ReadOnly]
		public int asked;

		private Randomizer wordTypeRandom;

		private int stepIndex;

		private int picSynonymIndex;
		private int pocSynonymIndex;

		private SoundClip goodFXSoundClip;
		private SoundClip badFXSoundClip;

		[SerializeField]
		private List<int> selectedIndexes;

		private bool canClick = false;


		private SpriteRenderer picChildRenderer; 
		private SpriteRenderer pocChildRenderer; 



		public void Start ()
		{
			SoundManager.reset ();
			goodFXSoundClip = SoundManager.getInstance ().addSound (goodFXClip, "SFX");
			badFXSoundClip = SoundManager.getInstance ().addSound (badFXClip, "SFX");


			wordTypeRandom = new Randomizer (pic_ric_bubbleSequence [0].children, false);

			answerStartPositions = new Vector3[answerButtonsSequences.Length];

			for (int i = 0; i < answerButtonsSequences.Length; i++)
			{
				answerStartPositions [i] = answerButtonsSequences [i].transform.position;

				answerButtonsSequences [i].gameObject.AddComponent<SequenceMouseEvent> ().MouseEvent += OnAnswerButtonClick;
			}


			Ask ();

		}


		public void Ask ()
		{
			selectedIndexes = new List<int> ();


			int type1Index = wordTypeRandom.getRandom (false);
			pic_ric_bubbleSequence [0].setCurrentChildIndex (type1Index);

			// Children are laid out as adjacent synonym pairs: a second '_' segment of "1" means
			// the partner is the next child, and any other value means the previous one. For
			// example, child 4 with segment "1" pairs with 5, and otherwise pairs with 3.
			picSynonymIndex = int.Parse (pic_ric_bubbleSequence [0].CurrentChild.name.Split ('_') [1]) == 1 ? type1Index + 1 : type1Index - 1;


			pic_ric_bubbleSequence [1].setCurrentChildIndex (picSynonymIndex);
			picChildRenderer = pic_ric_bubbleSequence [1].CurrentChild.GetComponent<SpriteRenderer> ();
			// set alpha to 0 
			picChildRenderer.DOFade (0f, 0f);

			selectedIndexes.Add (type1Index);
			selectedIndexes.Add (picSynonymIndex);


			wordTypeRandom.randomRule.addBlock (picSynonymIndex);

			int type2Index = wordTypeRandom.getRandom (false);
			poc_roc_bubbleSequence [0].setCurrentChildIndex (type2Index);

			pocSynonymIndex = int.Parse (poc_roc_bubbleSequence [0].CurrentChild.name.Split ('_') [1]) == 1 ? type2Index + 1 : type2Index - 1;


			poc_roc_bubbleSequence [1].setCurrentChildIndex (pocSynonymIndex);
			pocChildRenderer = poc_roc_bubbleSequence [1].CurrentChild.GetComponent<SpriteRenderer> ();
			// set alpha to 0 
			pocChildRenderer.DOFade (0f, 0f);

			selectedIndexes.Add (type2Index);
			selectedIndexes.Add (pocSynonymIndex);

			Randomizer answerButtonRandom = new Randomizer (answerButtonsSequences, false);

			int indexOfResultButton1 = answerButtonRandom.getRandom (false);
			int indexOfResultButton2 = answerButtonRandom.getRandom (false);

			selectedIndexes.Add (indexOfResultButton1);
			selectedIndexes.Add (indexOfResultButton2);


			// Answer buttons use the same child indices as the bubbles, so setting a synonym index
			// on a button shows that synonym, and clicks are later judged by CurrentChildIndex.
			answerButtonsSequences [indexOfResultButton1].setCurrentChildIndex (picSynonymIndex);
			answerButtonsSequences [indexOfResultButton2].setCurrentChildIndex (pocSynonymIndex);


			WordType type1 = pic_ric_bubbleSequence [0].CurrentChild.GetComponent<WordType> ();
			WordType type2 = poc_roc_bubbleSequence [0].CurrentChild.GetComponent<WordType> ();


			// Ask adds each distractor to selectedIndexes before the next search, which steers the
			// second search away from it.
			int badAnswerTypeIndex1 = findBadAnswerSameTypeIndex (type1);
			selectedIndexes.Add (badAnswerTypeIndex1);

			int badAnswerTypeIndex2 = findBadAnswerSameTypeIndex (type2);
			selectedIndexes.Add (badAnswerTypeIndex2);

			int[] badIndexes = new int[]{ badAnswerTypeIndex1, badAnswerTypeIndex2 };

			int badIndexCounter = 0;

			// Resets every sprite to white to undo fades from the previous round, slides each
			// button into its slot, and fills each non-answer button with the next distractor in
			// order.
			for (int i = 0; i < answerButtonsSequences.Length; i++)
			{

				answerButtonsSequences [i].GetComponentsInChildren<SpriteRenderer> (true).ToList ().ForEach (x => x.color = Color.white);

				answerButtonsSequences [i].transform.DOMove (answerScreenPositions [i], 0.5f).SetEase (Ease.OutExpo);

				if (i != indexOfResultButton1 && i != indexOfResultButton2)
				{
					answerButtonsSequences [i].setCurrentChildIndex (badIndexes [badIndexCounter]);

					badIndexCounter++;
				}


			}


			// Step 0 is the pic step. Earlier blink tweens are killed and their colours restored
			// before the first marker starts blinking.
			stepIndex = 0;
			foreach (var sprite in blinkRenderers)
			{
				sprite.DOKill ();
				sprite.color = Color.white;
			}

			canClick = true;

			RegisterQuestion (false);

			DoBlink ();


		}

		/// <summary>
		/// Scans the children of the first answer button and returns the sibling index of the first
		/// child whose word type matches and whose position is not in selectedIndexes. Returns -1
		/// when no child qualifies.
		/// </summary>
		private int findBadAnswerSameTypeIndex (WordType type)
		{
			for (int i = 0; i < answerButtonsSequences [0].children.Length; i++)
			{
				WordType t = answerButtonsSequences [0].children [i].GetComponent<WordType> ();

				int siblingIndex = answerButtonsSequences [0].children [i].transform.GetSiblingIndex ();

				if (t.type == type.type && !selectedIndexes.Contains (i))
				{
					return siblingIndex;
				}

			}

			return -1;
		}

		private void OnAnswerButtonClick (ObjectSequence target, MouseEventType type)
		{
			if (type == MouseEventType.CLICK)
			{
				if (canClick)
				{
					// pe sageata
					if (stepIndex == 0)
					{
						// daca e pe pic
						if (target.CurrentChildIndex == picSynonymIndex)
						{
							canClick = false;
							goodFXSoundClip.Play ();

							Debug.Log ("Good answer!");

							// The button lands 0.25 units above the current step marker, at z 0.
							Vector3 newPos = new Vector3 (blinkRenderers [stepIndex].transform.position.x, blinkRenderers [stepIndex].transform.position.y + 0.25f);

							foreach (var sprite in target.GetComponentsInChildren<SpriteRenderer> ())
							{
								sprite.DOFade (0f, 0.5f); 
							}

							// Clicks stay locked until the move completes and stepIndex advances, so
							// a quick second click is not judged against pic again.
							target.transform.DOMove (newPos, 0.5f).OnComplete (() =>
							{
								canClick = true;
								picChildRenderer.DOFade (1f, 0.2f); 

								// Stops the pic marker's blink and restores it before stepIndex
								// moves on to the poc marker.
								blinkRenderers [stepIndex].DOKill ();
								blinkRenderers [stepIndex].color = Color.white;

								stepIndex++;

								DoBlink ();

								// The answer is registered only after the move completes.
								RegisterAnswer (true, target); 
							});

						}
						else
						{
							if (IsUniqueBadAnswer (target))
							{
								RegisterAnswer (false, target);

								badFXSoundClip.Play (); 

								Debug.Log ("Bad answer!..Take life?");
							}
						}

					}
					else
					{
						// Step 1 accepts only poc's synonym.
						if (target.CurrentChildIndex == pocSynonymIndex)
						{
							// Clicks stay locked after the final step; the round then ends when
							// the stars effect finishes.
							canClick = false;

							goodFXSoundClip.Play ();

							Debug.Log ("Good answer!");

							Vector3 newPos = new Vector3 (blinkRenderers [stepIndex].transform.position.x, blinkRenderers [stepIndex].transform.position.y + 0.25f);

							foreach (var sprite in target.GetComponentsInChildren<SpriteRenderer> ())
							{
								sprite.DOFade (0f, 0.5f); 
							}

							target.transform.DOMove (newPos, 0.5f).OnComplete (() =>
							{
								pocChildRenderer.DOFade (1f, 0.2f);

								// The stars effect spawns at the world origin, and its
								// ParticleSystemDone event drives the rewind and the next round.
								ParticleSystemCleaner starsEffect = Instantiate (starsFX, Vector3.zero, this.transform.rotation);
								starsEffect.ParticleSystemDone += ParticleSystemCleanerDone;

								RegisterAnswer (true, target);

							});


						}
						else
						{
							if (IsUniqueBadAnswer (target))
							{
								RegisterAnswer (false, target);

								badFXSoundClip.Play (); 

								Debug.Log ("Bad answer!....Take life?");
							}

						}
					}



				}

			}

		}

		private void DoBlink ()
		{
			// A loop count of -1 repeats the half-second fade to 0.5 alpha indefinitely, so it
			// keeps blinking until DOKill stops it.
			blinkRenderers [stepIndex].DOFade (0.5f, 0.5f).SetLoops (-1);
		}

		private void ParticleSystemCleanerDone (ParticleSystemEvent target)
		{
			for (int i = 0; i < answerButtonsSequences.Length; i++)
			{
				// Each button starts 0.1 seconds after the previous one, giving a staggered
				// return.
				answerButtonsSequences [i].transform.DOMove (answerStartPositions [i], 0.5f).SetEase (Ease.OutExpo).SetDelay (i * 0.1f);
			}

			StartCoroutine (OnAnswersRewind ());

		}

		private IEnumerator OnAnswersRewind ()
		{
			// wait until every button come back to its initial position 
			bool good = false;
			// Polls once per frame until every button is back at its start. Unity's Vector3
			// inequality is approximate, so the tween's final position counts as arrived.
			while (!good)
			{
				good = true;
				for (int i = 0; i < answerButtonsSequences.Length; i++)
				{
					if (answerButtonsSequences [i].transform.position != answerStartPositions [i])
					{
						good = false;
					}
				}

				yield return new WaitForEndOfFrame ();

			}

			yield return new WaitForEndOfFrame ();

			// Rounds are counted here, after the buttons return, so with toAsk 3 the game ends
			// when the third round's rewind finishes.
			asked++;

			if (asked >= toAsk)
			{
				Debug.Log ("END GAME!");


				die ();

				yield break;
			}
			else
			{
				Ask ();
			}

		}



	}
}
