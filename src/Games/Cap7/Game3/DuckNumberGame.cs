/*
 * Runs a round-based duck game in which ducks carrying multiples of three must be clicked and the
 * other ducks carry distractor numbers. Start wires click handlers onto each duck head, prepares a
 * non-repeating draw over the accepted answers and opens the first round through DoAsk. DoAsk
 * fills duckList, which maps each head object to its number, and OnDuckClick reads that map to
 * judge each click. Once enough good ducks are found, clicks are blocked and a stars effect plays,
 * then a fade runs. The fade handler either ends the game or starts the next round, and clicks are
 * re-enabled once the screen is clear again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Visual;
using Random = UnityEngine.Random;
using EduUtils.Sound;
using EduUtils.Visual.FadeScreen;

namespace Games.Cap7.Game3
{
    public class DuckNumberGame : Clasa2MainGameScript<int> {
		public AudioClip goodFXClip;
		public AudioClip badFXClip;
        /// <summary>
        /// Good ducks get their numbers only from this list, and a duck counts as good when its
        /// number appears here, so every good number is a multiple of three from 3 to 30.
        /// </summary>
        public readonly int[] acceptedAnswers = new int[] { 3, 6, 9, 12, 15, 18, 21, 24, 27, 30 };
        /// <summary>
        /// Overwritten at the start of every round with Random.Range(2, 5), whose int form excludes
        /// the upper bound, so it is 2, 3 or 4.
        /// </summary>
        public int goodDucks = 3;

        public ParticleSystemEvent starsFX;
        public ObjectSequence duckPrefab;
        public ObjectSequence[] ducks;

        Randomizer numberRandom;
        /// <summary>
        /// Set inside DoAsk when the accepted-answer draw runs dry, but acted on only at the next
        /// VISIBLE fade, so the round in progress still finishes.
        /// </summary>
        bool usedAllAcceptedNumbers = false;

        private int duckCount = 10;
        /// <summary>
        /// Keys are duck head objects and values are the numbers shown on them; it is refilled by
        /// DoAsk and emptied on each VISIBLE fade.
        /// </summary>
        Dictionary<GameObject, int> duckList = new Dictionary<GameObject, int>();
        public int goodFound = 0;
        bool canClick = true;
        FadeScreen fScreen;
		SoundClip goodFXSoundClip;
		SoundClip badFXSoundClip;
        public void Start() {
			SoundManager.reset();
			goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
			badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
            foreach(ObjectSequence duckSequence in ducks) {
                // The clickable head sits two levels down, as the current child of the inner
                // sequence that is the current child of each ducks entry; that head is the target
                // the click handler receives.
                ObjectSequence duck = duckSequence.CurrentChild.GetComponent<ObjectSequence>();
                GameObject duckHead = duck.CurrentChild;
                duckHead.AddComponent<MouseEventSystem>().MouseEvent += OnDuckClick;
            }
            numberRandom = new Randomizer(acceptedAnswers, false);
            duckCount = ducks.Length;
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            fScreen.FadeEvent += FScreen_FadeEvent;
            DoAsk();
        }

        /// <summary>
        /// Handles both fade phases: VISIBLE (screen covered) swaps the round or ends the game, and
        /// INVISIBLE (screen uncovered) lets clicks through again.
        /// </summary>
        private void FScreen_FadeEvent(FadeScreen target, FadeState state) {
            if (state == FadeState.VISIBLE) {
                this.duckList.Clear();
                this.duckList = new Dictionary<GameObject, int>();
                if (usedAllAcceptedNumbers) {
                    Debug.Log("END GAME!");
                    die();
                }
                else {
                    DoAsk();
                }
            }
            if (state == FadeState.INVISIBLE) {
                canClick = true;
            }
        }
        void DoAsk() {
            // Covers 1 to 30 with every accepted answer blocked, and the do-while below rejects
            // any remaining multiple of three as well.
            Randomizer distractorRandom = new Randomizer(1, 30, false);
            foreach (int i in acceptedAnswers)
                distractorRandom.randomRule.addBlock(i);

            // Shuffling first means the ducks at indices below goodDucks, which receive the good
            // numbers, land in random places on screen.
            ArrayUtils.randomize<ObjectSequence>(ref ducks);

            int index = 0;
            goodDucks = Random.Range(2, 5);
            while(index < duckCount) {
				ObjectSequence duck = ducks[index].CurrentChild.GetComponent<ObjectSequence>();
				// Resets the inner sequence to child 0, which undoes the index a correct click
				// switched it to in the previous round.
				duck.setCurrentChildIndex (0);
                ObjectSequenceNumberDisplay number = duck.GetComponentInChildren<ObjectSequenceNumberDisplay>();
                // Checked before each good-number draw; for example, after rounds that used 2, 4
                // and 3 numbers, the second draw of the fourth round resets the pool and raises
                // the end flag.
                if(!numberRandom.randomRule.hasNumbersLeft()) {
                    numberRandom.randomRule.Reset();
                    usedAllAcceptedNumbers = true;
                }
                if(index < goodDucks) {
                    number.setNumber(acceptedAnswers[numberRandom.getRandom(false)]);
                }
                else {
                    // Keeps drawing until the last drawn value is not divisible by three,
                    // resetting the pool whenever it runs out so the loop can keep going.
                    do {
                        if(!distractorRandom.randomRule.hasNumbersLeft()) {
                            distractorRandom.randomRule.Reset();
                        }
                        distractorRandom.getRandom(false);
                    } while(distractorRandom.randomRule.getLastBlock() % 3 == 0);
                    number.setNumber(distractorRandom.randomRule.getLastBlock());
                }
                // Dictionary.Add throws on a repeated key, which is why the map is cleared on each
                // fade before DoAsk fills it again.
                duckList.Add(duck.CurrentChild, number.currentNumber);
                index++;
            }
            RegisterQuestion(false);
            // Reset after the round is built, so clicks in the new round count from zero.
            goodFound = 0;
        }
        void OnDuckClick(GameObject target, MouseEventType type)
        {
            if(type == MouseEventType.CLICK && canClick)
            {
                int num;
                // Only heads filled in by DoAsk are found here; clicks on any other target are
                // ignored.
                if(duckList.TryGetValue(target, out num)) {
                    if(acceptedAnswers.Any(v => v == num)) {
						goodFXSoundClip.Play ();
                        Debug.Log("GOOD DUCK!");
                        RegisterAnswer(true, num);
                        Randomizer rand = new Randomizer(1, 3, false);
                        // Moves the clicked head's parent sequence to an index drawn from a 1 to 3
                        // randomizer, away from child 0 that DoAsk shows.
                        target.transform.parent.GetComponent<ObjectSequence>().setCurrentChildIndex(rand.getRandom(false));

						// Ако сме намерили достатъчно добри патета, то минаваме към следващата задача
                        goodFound++;
                        // Blocking clicks here stops further answers during the effect; the
                        // ParticleSystemDone callback then starts the fade.
                        if(goodFound >= goodDucks) {
                            Debug.Log("MATCH DONE!");
                            canClick = false;
                            var e = Instantiate(starsFX, Vector3.zero, transform.rotation);
                            e.ParticleSystemDone += DuckNumberGame_ParticleSystemDone;
                        }
                    }
                    else {
                        // A repeated wrong number is neither recorded nor given the bad sound.
                        if (IsUniqueBadAnswer(num)) {
                            RegisterAnswer(false, num);
                            Debug.Log("BAD DUCK!");
							badFXSoundClip.Play ();
                        }
                    }
                }
            }

        }

        private void DuckNumberGame_ParticleSystemDone(ParticleSystemEvent target) {
			fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
        }
    }
}
