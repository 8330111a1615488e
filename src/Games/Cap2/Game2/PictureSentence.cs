/*
 * Shows a picture with three sentence buttons; the right button is the one whose sentence variant
 * is index 0. Start loads sounds, builds the image randomizer, hooks every button and asks the
 * first question. AskQuestion ends the game after toAsk questions; otherwise it sets a random
 * image and gives each button a random frame, that image's sentence group and a shuffled variant.
 * A right click fades the other buttons, fades the screen, asks again, restores colours and
 * reenables clicks a second later.
 */
using UnityEngine;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using EduUtils.GameUtil;
using System.Collections;
using DG.Tweening;
using EduUtils.Sound;
using EduUtils.Events;
using EduUtils.Common;

namespace Games.Cap2.Game2
{
	public class PictureSentenceGame : Clasa2MainGameScript<GameObject>
	{
		public int toAsk = 6;
		
		public AudioClip goodFXClip, badFXClip;
		
		public ObjectSequence image;
		public SentenceButton[] buttons;

		private Randomizer imageRandom;

		[ReadOnly]
		public int asked;

		private Randomizer buttonColorRandom;

		private bool canClick;

		private FadeScreen fScreen;
		
		private SoundClip goodFXSoundClip, badFXSoundClip;
		
		private void Start()
		{
			SoundManager.reset();
			goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
			badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

			imageRandom = new Randomizer(image.children);
			foreach (SentenceButton but in buttons)
			{
				but.gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += doButtonClick;
			}
			// fScreen is still unset here; AskQuestion only uses it once asked has reached toAsk.
			AskQuestion();

			fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
			canClick = true;
		}

		private void doButtonClick(GameObject target, MouseEventType type)
		{
			if (type == MouseEventType.CLICK && canClick)
			{
				SentenceButton button = target.GetComponent<SentenceButton>();
				// The correct sentence is the one whose inner sequence shows child 0.
				if (button.text.GetCurrentSavedComponent<ObjectSequence>().CurrentChildIndex == 0)
				{
					Debug.Log("Good answer");
					goodFXSoundClip.Play();
					RegisterAnswer(true, target);
					StartCoroutine(DoAnswerAnim(button));
					canClick = false;
				}
				else if (IsUniqueBadAnswer(target))
				{
					RegisterAnswer(false, target);

					Debug.Log("Bad answer");
					badFXSoundClip.Play();
				}
			}
		}

		private IEnumerator DoAnswerAnim(SentenceButton answer)
		{
			// Transparent white is the fade target for the wrong buttons.
			Color c = Color.white;
			c.a = 0f;

			foreach (SentenceButton but in buttons)
			{
				if (but != answer)
				{
					foreach (var renderer in but.gameObject.GetComponentsInChildren<SpriteRenderer>())
					{
						renderer.DOColor(c, 0.5f);
					}
				}
			}

			yield return new WaitForSeconds(1f);
			fScreen.FadeInOut(1f, 0.5f);
			yield return new WaitForSeconds(1f);
			AskQuestion();

			// Colours are restored after the new question is set, and clicks return one second
			// later.
			foreach (SentenceButton but in buttons)
			{
				foreach (var renderer in but.gameObject.GetComponentsInChildren<SpriteRenderer>())
				{
					renderer.color = Color.white;
				}
			}

			yield return new WaitForSeconds(1f);
			canClick = true;
		}

		private void AskQuestion()
		{
			if (asked >= toAsk)
			{
				fScreen.KillFade(FadeState.VISIBLE, false);
				Debug.Log("end game!");
				die();
				return;
			}
			RegisterQuestion(false);
			// A fresh frame randomizer each question, built from the first button's frames and
			// used for every button.
			buttonColorRandom = new Randomizer(buttons[0].cadru.children);
			image.setCurrentChildIndex(imageRandom.getRandom());

			// Shuffling puts the correct variant 0 on a random button; the loop fills only the
			// first three buttons.
			int[] results = {0, 1, 2};
			ArrayUtils.randomize(ref results);
			Debug.Log(ArrayUtils.ArrayToString(results));
			
			for (int i = 0; i < results.Length; i++)
			{
				buttons[i].cadru.setCurrentChildIndex(buttonColorRandom.getRandom());
				// The text child index follows the image index, so each image has its own sentence
				// group.
				buttons[i].text.setCurrentChildIndex(image.CurrentChildIndex);
				buttons[i].text.GetCurrentSavedComponent<ObjectSequence>().setCurrentChildIndex(results[i]);
			}

			asked++;
		}
	}

	public class SentenceButton : MonoBehaviour
	{
		public ObjectSequence cadru;
		public ObjectSequence text;
	}
}
