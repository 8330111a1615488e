/*
 * Runs a fill-in-the-blank game in which each sentence is missing either "sau" or "s-au", and the
 * player clicks the butterfly that carries the right word. Start builds a shuffled list of
 * sentence indices and attaches click handlers to the butterflies. Each correct click starts a
 * coroutine that flies the butterfly into the sentence's missing flower, reveals the word, and
 * then fades to the next sentence or ends the game. AskQuestion is the one place that moves the
 * asked counter forward and re-opens clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EduUtils.Visual;
using EduUtils.Common;
using Games.Cap7.Game4;
using EduUtils.Events;
using EduUtils.Visual.FadeScreen;
using EduUtils.GameUtil;
using EduUtils.Sound;
using DG.Tweening;

namespace Games.Cap7.Game4
{
    public class ButterflyMissingWordGame : Clasa2MainGameScript<int> {
		public AudioClip goodFXClip;
		public AudioClip badFXClip;
		/// <summary>
		/// The position of each word matches the butterfly at the same index, so butterflies[0]
		/// answers "sau" and butterflies[1] answers "s-au".
		/// </summary>
		string[] words = new string[] { "sau", "s-au" };
        public ObjectSequence sentences;
		[ReadOnly]
		public int asked;
		[Range(1, 14)]
		public int toAsk;
        public List<int> questions;
        public GameObject[] butterflies;
		public ParticleSystemCleaner goodEffectPrefab;
		Randomizer sauRandom;
		Randomizer s_auRandom;
        bool canClick;

        FadeScreen fScreen;
        /// <summary>
        /// Turns the distance between two points into a flight time for doGoodAnim.
        /// </summary>
        TimeCalculator tCalc = new TimeCalculator(1, 0.2f);
        Color transparent = Color.white;


		SoundClip goodFXSoundClip;
		SoundClip badFXSoundClip;

        void Start() {
			SoundManager.reset();
			goodFXSoundClip = SoundManager.getInstance ().addSound (goodFXClip, "SFX");
			badFXSoundClip = SoundManager.getInstance ().addSound (badFXClip, "SFX");
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            transparent.a = 0;
            questions = new List<int>();
            // A coin flip picks which word group supplies the first question, and the loop then
            // alternates, so the two groups differ by at most one question.
            bool first = UnityEngine.Random.Range(0f, 1f) <= 0.5f;
            // Sentence children 0 to 14 are drawn from one pool and 15 to 29 from the other, one
            // pool per missing word.
            sauRandom = new Randomizer(0, 14, false);
            s_auRandom = new Randomizer(15, 29, false);
            while(questions.Count < toAsk) {
                Randomizer wordRandom = first?sauRandom:s_auRandom;
                questions.Add(wordRandom.getRandom(false));
                first = !first;
            }
            // Shuffling after the alternating fill hides the alternation from the player.
            ArrayUtils.randomizeList<int>(ref questions);
            foreach(var b in butterflies) {
                b.GetOrAddComponent<MouseEventSystem>().MouseEvent += doButterflyClick;
            }
            AskQuestion();
        }

        private void doButterflyClick(GameObject target, MouseEventType type) {
            if(type == MouseEventType.CLICK && canClick) {
                int index = Array.IndexOf(butterflies, target);
                // Neither word is a prefix of the other, so a prefix check on the sentence name is
                // enough to tell them apart.
                if(sentences.CurrentChild.name.StartsWith(words[index])) {
                    RegisterAnswer(true, index);
                    canClick = false;
                    Debug.Log("good click!");
					goodFXSoundClip.Play ();
                    StartCoroutine(doGoodAnim(target, index));
            }
                else {
                    if (IsUniqueBadAnswer(index)) {
                        RegisterAnswer(false, index);
						Debug.Log("bad click!");
						badFXSoundClip.Play ();
                    }
                }
            }
        }

        IEnumerator doGoodAnim(GameObject target, int missingIndex) {
            FlowerSentence fSentence = sentences.GetCurrentSavedComponent<FlowerSentence>();
            // Child 0 of the butterfly is hidden for the flight and turned back on after the reset
            // once the next question is set up.
            target.transform.GetChild(0).gameObject.SetActive(false);
            float flightTime = tCalc.calcTime(target.transform.position, fSentence.missingFlower.transform.position);
            target.transform.DOMove(fSentence.missingFlower.transform.position, flightTime).SetEase(Ease.Linear);
            target.transform.DOScale(0.3f, flightTime).SetEase(Ease.Linear);
            yield return new WaitForSeconds(flightTime);

            target.gameObject.GetComponent<SpriteRenderer>().DOColor(transparent, 0.3f).SetEase(Ease.Linear);
            yield return new WaitForSeconds(0.3f);

            // The butterfly index doubles as the child index of the missing-word sequence, so it
            // shows the word that was chosen.
            fSentence.missingWord.setCurrentChildIndex(missingIndex);
            fSentence.missingWord.gameObject.SetActive(true);
            fSentence.missingFlower.setCurrentChildIndex(5);
            Instantiate(goodEffectPrefab, fSentence.missingFlower.transform.position, Quaternion.identity);
            yield return new WaitForSeconds(2f);
            // asked was already incremented when this question was posed, so with toAsk 5 the
            // fifth correct answer leads to die() rather than another fade.
            if(asked < toAsk) {
                fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
                yield return new WaitForSeconds(FADE_IN_OUT_DURATION);
                target.GetComponent<ObjectResetter>().DoReset();
                target.transform.GetChild(0).gameObject.SetActive(true);
                AskQuestion();
            }
            else {
                Debug.Log("end game");
                die();
            }
        }

        void AskQuestion() {
            RegisterQuestion(false);
            // Indexes questions with the pre-increment value, so asked runs from 0 up to toAsk - 1
            // here.
            sentences.setCurrentChildIndex(questions[asked]);
            canClick = true;
            asked++;
            Debug.Log(sentences.CurrentChild.name);
        }
    }
}
