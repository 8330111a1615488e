/*
 * Book-ordering game: bottom-shelf books get random numbers and colours, and the player moves them
 * to the top shelf in increasing order, then in a second round in decreasing order. Start builds
 * the level and the first target. Each right click removes that number, copies the book to the top
 * shelf and calls GetNextValue. When the numbers run out in the increasing round, a fade reaches
 * FScreen_FadeEvent, which clears the shelf, flips the arrow, restores the bottom books and
 * rebuilds the level. At the end of the decreasing round die() is called. topShelf,
 * numbersOnBooks, bookCount and isIncreasing are shared by these steps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using EduUtils.Visual;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.Visual.FadeScreen;
using EduUtils.GameUtil;
using EduUtils.Sound;

namespace Games.Cap2.Game3
{
	public class BookOrderGame : Clasa2MainGameScript<int>
	{
		public float topShelfPadding = 0.1f, topBookWidth = 1.28f;

		[ReadOnly]
		public bool isIncreasing = true;

		public AudioClip goodFXClip, badFXClip;

		public ObjectSequence arrow;
		public ObjectSequence topBookPrefab;

		public ObjectSequence decorPrefab;
		public ObjectSequence[] bottomBooks;
		public Transform topStartPosition;

        private List<ObjectSequence> topShelf;

        private List<int> numbersOnBooks;

        /// <summary>
        /// The number to click next: the smallest remaining while increasing, the largest while
        /// decreasing.
        /// </summary>
        private int currentQuestion = int.MinValue;
        private bool canClick;

        private int bookCount;
		private SoundClip goodFXSoundClip, badFXSoundClip;

		private void Start()
		{
			SoundManager.reset();
			goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
			badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

			CreateLevel();
			GetNextValue();
			foreach (ObjectSequence book in bottomBooks)
			{
				book.gameObject.GetOrAddComponent<SequenceMouseEvent>()
				              .MouseEvent += doBottomBookClick;
			}
		}

		private void doBottomBookClick(ObjectSequence target, MouseEventType type)
		{
			if (type == MouseEventType.CLICK && canClick)
			{
				int number = target.GetCurrentSavedComponent<ObjectSequenceNumberDisplay>().currentNumber;
				if (number == currentQuestion)
				{
					Debug.Log("good click");
					goodFXSoundClip.Play();
					RegisterAnswer(true, number);

					// With duplicate numbers either book matches, and each click removes only one
					// entry.
					numbersOnBooks.Remove(number);
					// Clicks stay off until GetNextValue turns them back on at the end of
					// AddTopBook.
					canClick = false;
					AddTopBook(target);
					target.gameObject.SetActive(false);
				}
				else if (IsUniqueBadAnswer(number))
				{
					RegisterAnswer(false, number);

					Debug.Log("bad click");
					badFXSoundClip.Play();
				}
			}
		}

		private void AddTopBook(ObjectSequence bottomBook)
		{
			Vector3 position = topStartPosition.position;
			position.x = GetNextTopPosition();
			// The first book of a round gets a decor book before it, so its x is computed again
			// after the decor book is added.
			if (bookCount <= 0)
			{
				ObjectSequence decorBook = Instantiate(decorPrefab);
				decorBook.setRandomCurrentChildIndex();
				position = topStartPosition.position;
				position.x = GetNextTopPosition();

				decorBook.transform.position = position;
				topShelf.Add(decorBook);
			}

			position.x = GetNextTopPosition();
			ObjectSequence newBook = Instantiate(topBookPrefab);
			newBook.setCurrentChildIndex(bottomBook.CurrentChildIndex);
			newBook.gameObject.GetComponentInChildren<ObjectSequenceNumberDisplay>()
			       .setNumber(bottomBook.GetCurrentSavedComponent<ObjectSequenceNumberDisplay>().currentNumber);
			newBook.transform.position = position;
			topShelf.Add(newBook);

			bookCount++;

			// When the sixth book is placed, a closing decor book is added after it.
			if (bookCount == 6)
			{
				ObjectSequence decorBook = Instantiate(decorPrefab);
				decorBook.setRandomCurrentChildIndex();
				position = topStartPosition.position;
				position.x = GetNextTopPosition();

				decorBook.transform.position = position;
				topShelf.Add(decorBook);
			}

			// Later books get a higher sorting order, so they draw above earlier ones.
			newBook.GetComponent<SortingGroup>().sortingOrder = bookCount;
			GetNextValue();
		}

		private void GetNextValue()
		{
			// Running out of numbers the first time switches to decreasing and fades; the second
			// time ends the game.
			if (numbersOnBooks.Count == 0)
			{
				if (isIncreasing)
				{
					isIncreasing = false;

					FadeScreen fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
					fScreen.FadeInOut(1f, .5f);
					// The handler reacts only to the VISIBLE state.
					fScreen.FadeEvent += FScreen_FadeEvent;
				}
				else
				{
					Debug.Log("End game!");
					die();
				}
			}
			else
			{
				RegisterQuestion(false);

				// E.g. remaining {345, 120, 870} gives 120 while increasing and 870 while
				// decreasing.
				currentQuestion = isIncreasing ?
					                  Mathf.Min(numbersOnBooks.ToArray()) :
					                  Mathf.Max(numbersOnBooks.ToArray());

				canClick = true;

				Debug.Log(currentQuestion);
			}
		}

		private void FScreen_FadeEvent(FadeScreen target, FadeState state)
		{
			if (state == FadeState.VISIBLE)
			{
				arrow.setCurrentChildIndex(1);
				foreach (ObjectSequence seq in topShelf)
				{
					Destroy(seq.gameObject);
				}

				foreach (ObjectSequence seq in bottomBooks)
				{
					seq.gameObject.SetActive(true);
				}

				// Resetting bookCount makes the next round start with a decor book again.
				bookCount = 0;
				CreateLevel();
				GetNextValue();
			}
		}

		private void CreateLevel()
		{
			// A fresh list; the objects of the old shelf are destroyed in FScreen_FadeEvent before
			// this runs.
			topShelf = new List<ObjectSequence>();
			Randomizer numberRandom = new Randomizer(100, 999, false);
			Randomizer colorRandom = new Randomizer(bottomBooks[0].children);

			bool done = false;
			while (!done)
			{
				colorRandom.randomRule.Reset();
				numbersOnBooks = new List<int>();
				List<int> sortedNumbers = new List<int>();
				foreach (ObjectSequence seq in bottomBooks)
				{
					seq.setCurrentChildIndex(colorRandom.getRandom());
					int number = numberRandom.getRandom();
					seq.GetCurrentSavedComponent<ObjectSequenceNumberDisplay>().setNumber(number);
					numbersOnBooks.Add(number);
					sortedNumbers.Add(number);
				}

				sortedNumbers.Sort();

				if (!isIncreasing)
				{
					sortedNumbers.Reverse();
				}

				// Redraws when the books already stand in the target order, in array order; e.g.
				// {120, 345, 870} is rejected while increasing.
				bool isSame = true;
				for (int i = 0; i < sortedNumbers.Count; i++)
				{
					if (sortedNumbers[i] != numbersOnBooks[i])
					{
						isSame = false;
					}
				}

				done = !isSame;
			}
		}

		/// <summary>
		/// Start x plus, for each shelf object, topBookWidth if its name starts with TopBook or
		/// 2.04 otherwise, plus topShelfPadding per object; e.g. one decor book and one book with
		/// padding 0.1 give start + 2.04 + 1.28 + 0.2.
		/// </summary>
		private float GetNextTopPosition()
		{
			float position = topStartPosition.position.x;
			foreach (ObjectSequence seq in topShelf)
			{
				if (seq.name.StartsWith("TopBook"))
					position += topBookWidth;
				else
					position += 2.04f;
			}

			position += topShelfPadding * topShelf.Count;

			return position;
		}
	}
}
