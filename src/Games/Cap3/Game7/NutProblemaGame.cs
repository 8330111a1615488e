/*
 * Builds and scores a sequence of arithmetic questions with one missing term. NutProblema fills
 * two term displays and a result from a generated calculation, hides one term behind a question
 * mark, and returns three candidate answers. NutProblemaGame keeps one NutProblema per level,
 * shuffles the candidates onto its number buttons, and on a correct click animates that button
 * into the question mark, fades the screen and asks again. After toAskPerLevel questions it moves
 * to the next problem and ends the game after the last one. canClick locks input from a correct
 * click until the next question is set.
 */
using System;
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

namespace Games.Cap3.Game7
{
	public class NutProblema:MonoBehaviour
	{


		public ObjectSequenceNumberDisplay firstTerm;
		public ObjectSequenceNumberDisplay secondTerm;
		public ObjectSequenceNumberDisplay resultTerm;

		public GameObject[] questionMarks;

		public SimpleCalcGenerator calcGen;

		public int correctAnswer;

		private Randomizer qMarkRandom;

		/// <summary>
		/// Index into questionMarks of the hidden term; 0 hides firstTerm and any other value hides
		/// secondTerm.
		/// </summary>
		private int termToAsk;




		public Transform QMark
		{
			get { return questionMarks [termToAsk].transform; }
		}

		void Awake ()
		{
			calcGen.Configure ();

			qMarkRandom = new Randomizer (questionMarks, false);

		}

		public int[] AskQuestion ()
		{
			foreach (var item in questionMarks)
			{
				item.SetActive (false);
			}

			firstTerm.gameObject.SetActive (true);
			secondTerm.gameObject.SetActive (true);


			SimpleCalc calc = calcGen.GenerateCalc (true);

			firstTerm.setNumber (calc.FirstTerm);
			secondTerm.setNumber (calc.SecondTerm);
			resultTerm.setNumber (calc.getResult ());

			termToAsk = qMarkRandom.getRandom (false);

			questionMarks [termToAsk].SetActive (true);

			(termToAsk == 0 ? firstTerm : secondTerm).gameObject.SetActive (false);

			// The expected answer is read from the display of the term that was just hidden.
			correctAnswer = termToAsk == 0 ? firstTerm.currentNumber : secondTerm.currentNumber;

			// Each distractor is offset by 10 or 100, with a random sign. For example, with a
			// correct answer of 45 and an offset of -10, the answers are 45, 35, and either 25 or
			// 65. Because the offset is never zero and the third answer uses twice the offset, the
			// three values are always distinct.
			int decal = UnityEngine.Random.Range (0f, 1f) < 0.5f ? 10 : 100;

			Debug.Log (calc.ToString ());

			int[] answers = new int[3];

			decal = UnityEngine.Random.Range (0f, 1f) < 0.5f ? decal : decal * -1;
			answers [0] = correctAnswer;
			answers [1] = correctAnswer + decal;

			decal = UnityEngine.Random.Range (0f, 1f) < 0.5f ? decal : decal * -1;
			answers [2] = correctAnswer + decal * 2;

			return answers;
		}
	}

	public class NutProblemaGame:Clasa2MainGameScript<int>
	{

		public int toAskPerLevel = 2;

		public AudioClip goodFXClip;
		public AudioClip badFXClip;

		public NutProblema[] probleme;
		[ReadOnly]
		public
		int askedThisLevel;


		public ObjectSequenceNumberDisplay[] numberButtons;

		private int levelIndex;


		private bool canClick;

		private FadeScreen fScreen;

		/// <summary>
		/// Starts at 0, so the correct answer of the first question never lands on button 0.
		/// </summary>
		private int lastGoodIndex;

		private SoundClip goodFXSoundClip;
		private SoundClip badFXSoundClip;

		/// <summary>
		/// Saved in Start so the buttons can be put back after the correct-answer animation moves
		/// them.
		/// </summary>
		private Vector3[] buttonPositions;

		// Use this for initialization
		void Start ()
		{
			SoundManager.reset ();
			goodFXSoundClip = SoundManager.getInstance ().addSound (goodFXClip, "SFX");
			badFXSoundClip = SoundManager.getInstance ().addSound (badFXClip, "SFX");

			fScreen = FadeScreen.CreateFadeScreen (FadeState.INVISIBLE, "foreground9");


			buttonPositions = new Vector3[numberButtons.Length];

			for (int i = 0; i < numberButtons.Length; i++)
			{
				ObjectSequenceNumberDisplay numberButton = numberButtons [i];

				numberButton.gameObject.GetOrAddComponent<NumberDisplayMouseEvent> ().MouseEvent += doNumberButtonClick;

				buttonPositions [i] = numberButton.transform.position;
			}

			AskQuestion ();

		}

		void doNumberButtonClick (ObjectSequenceNumberDisplay target, MouseEventType type)
		{
			if (type == MouseEventType.CLICK)
			{
				if (canClick)
				{
					// A click is judged against the correctAnswer of the problem for the current
					// level.
					if (target.currentNumber == probleme [levelIndex].correctAnswer)
					{
						canClick = false;

						goodFXSoundClip.Play ();

						RegisterAnswer (true, target.currentNumber);

						Debug.Log ("Good answer!");


						StartCoroutine (DoAnswerAnim (target));

					}
					else
					{
						// A wrong click is registered and sounded only when IsUniqueBadAnswer
						// accepts it; otherwise the click does nothing.
						if (IsUniqueBadAnswer (target.currentNumber))
						{
							RegisterAnswer (false, target.currentNumber);

							Debug.Log ("Bad answer!");

							badFXSoundClip.Play ();
						}
					}
				}
			}

		}

		/// <summary>
		/// The chosen button fades out and slides onto the question mark while the other buttons
		/// drop off screen. After 2.5 seconds the screen fades, and the level advance and the next
		/// question happen behind the fade.
		/// </summary>
		private IEnumerator DoAnswerAnim (ObjectSequenceNumberDisplay answer)
		{
			// make it vanish 

			Color c = Color.white;
			c.a = 0f;

			answer.GetComponent<SpriteRenderer> ().DOColor (c, 1.0f).SetEase (Ease.Linear);


			answer.transform.DOMove (probleme [levelIndex].QMark.position, 1f).SetEase (Ease.Linear);

			probleme [levelIndex].QMark.gameObject.SetActive (false);

			foreach (var item in numberButtons)
			{
				if (item != answer)
				{
					item.transform.DOMoveY (-6.8f, 0.5f).SetEase (Ease.Linear);
				}
			}


			yield return new WaitForSeconds (2.5f);

			fScreen.FadeInOut (FADE_IN_OUT_DURATION, FADE_TARGET);

			yield return new WaitForSeconds (FADE_IN_OUT_DURATION);

			// askedThisLevel is counted when a question is asked, not when it is answered. With
			// toAskPerLevel 2, the count is 1 after the first correct answer and 2 after the
			// second, so the level changes then and the count resets.
			if (askedThisLevel >= toAskPerLevel)
			{
				askedThisLevel = 0;
				levelIndex++;

				if (levelIndex >= probleme.Length)
				{
					Debug.Log ("end game");
					fScreen.KillFade (FadeState.VISIBLE);

					die ();
				}
			}


			// Once the game has ended, no new question is asked and clicks stay locked.
			if (!gameIsDead)
			{
				canClick = true;
				AskQuestion ();
			}

			// Buttons are restored after the next question sets their numbers, so the new values
			// appear at the saved positions at full opacity.
			for (int i = 0; i < numberButtons.Length; i++)
			{
				var nButton = numberButtons [i];

				nButton.transform.position = buttonPositions [i];

				nButton.GetComponent <SpriteRenderer> ().color = Color.white;

			}
		}


		private void AskQuestion ()
		{

			foreach (var item in probleme)
			{
				item.gameObject.SetActive (false);
			}

			probleme [levelIndex].gameObject.SetActive (true);

			int[] answers = probleme [levelIndex].AskQuestion ();

			bool auxGood = false; 

			// Reshuffles until the correct answer sits on a different button than in the previous
			// question.
			while (!auxGood)
			{
				// get random poz for the good answer
				ArrayUtils.randomize (ref answers);

				int goodIndex = -1;


				for (int i = 0; i < answers.Length; i++)
				{
					if (answers [i] == probleme [levelIndex].correctAnswer)
					{
						goodIndex = i;
					}
				}

				auxGood = goodIndex != lastGoodIndex;
				if (auxGood)
				{
					lastGoodIndex = goodIndex;
				}
			}

			// Each button takes answers[i], so numberButtons must have no more than three entries.
			for (int i = 0; i < numberButtons.Length; i++)
			{
				numberButtons [i].setNumber (answers [i]);
			}

			askedThisLevel++;


			canClick = true;

			RegisterQuestion (false);
		}


	}

}
