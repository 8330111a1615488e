/*
 * Runs a series of division exercises, each shown as one child of an exercise sequence and
 * answered by clicking a numbered key. GetExercise picks a child, casts its index to ExerciseType
 * and fills the operands for that type. OnKeyClick compares the key's child index with the
 * exercise result. On a match it writes the result in place of the sign and plays stars, and the
 * stars' end starts a fade. The fade's VISIBLE phase counts the question and either ends the game
 * or loads the next exercise, and its INVISIBLE phase re-opens clicks.
 */
using DG.Tweening;
using MathUtil;
using UnityEngine;
using UnityEngine.SceneManagement;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using EduUtils.Common;
using EduUtils.GameUtil;
using EduUtils.Events;
using EduUtils.Sound;

namespace Games.Cap7.Game6
{
    public class OwlExercisesGame : Clasa2MainGameScript<int> {
	
		public AudioClip goodFXClip;
		public AudioClip badFXClip;
		public ObjectSequenceNumberDisplay resultNumberPrefab;
		public ParticleSystemEvent starsFX;
		public ObjectSequence[] keys;
        public ObjectSequence exercise;

        public int toAsk;
        [ReadOnly]
        public int asked;

        /// <summary>
        /// When set, every exercise uses testExerciseIndex instead of a random child.
        /// </summary>
        public bool test;
        public int testExerciseIndex;

        /// <summary>
        /// Declaration order must follow the exercise children, because GetExercise casts the child
        /// index straight to this enum: child 0 is HALF and child 4 is COMPARISON.
        /// </summary>
        public enum ExerciseType {
            HALF, QUARTER, QUOTIENT, DEVISION_TO_3, COMPARISON
        }
        Randomizer exerciseRandom;
		FadeScreen fScreen;
        public ExerciseType exerciseType;
        OwlExercise currentExercise;
		SoundClip goodFXSoundClip;
		SoundClip badFXSoundClip;
		/// <summary>
		/// The number spawned for the last correct answer; it is destroyed before the next exercise
		/// is loaded.
		/// </summary>
		ObjectSequenceNumberDisplay resultNumber;
        bool canClick = true;
        public void Start() {
			SoundManager.reset();
			goodFXSoundClip = SoundManager.getInstance().addSound (goodFXClip, "SFX");
			badFXSoundClip = SoundManager.getInstance().addSound (badFXClip, "SFX");
            exerciseRandom = new Randomizer(exercise.children, false);
            foreach(var child in keys) {
                child.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += OnKeyClick;
            }
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            fScreen.FadeEvent += FScreen_FadeEvent;
            GetExercise();
        }

        private void FScreen_FadeEvent(FadeScreen target, FadeState state) {
            if (state == FadeState.VISIBLE) {
                // asked counts completed exercises here, so with toAsk 6 the sixth fade ends the
                // game.
                asked++;
                if (asked >= toAsk) {
                    Debug.Log("END GAME !");
                    die();
                }
                else {
                    if (resultNumber != null)
                        Destroy(resultNumber.gameObject);
							GetExercise();

                }
            }
            if (state == FadeState.INVISIBLE) {
                canClick = true;
            }
        }

        void OnKeyClick(ObjectSequence target, MouseEventType type) {
            if(type == MouseEventType.CLICK && canClick) {
                // The key's current child index is taken as the number it shows, and that is what
                // gets compared with the result.
                int incomingAnswer = (int)target.CurrentChildIndex;
                if(currentExercise.GetResult() == incomingAnswer) {
                    canClick = false;
                    Debug.Log("Good!");
                    goodFXSoundClip.Play();

                    // Parented to the exercise a few lines down and then given a new local
                    // position, so the spawn position is replaced.
                    resultNumber = Instantiate(resultNumberPrefab, currentExercise.sign.transform.localPosition, transform.rotation);
                    resultNumber.currentNumber = currentExercise.GetResult();

					float twoDigitOffset = 0.30f;
                    Vector3 result = Vector3.zero;
                    // One-digit results shift 0.66 to the left of the sign and longer results only
                    // 0.30, e.g. a result of 7 lands 0.66 left of the sign's x.
                    if (currentExercise.GetResult() <= 9) {
						float singleDigitOffset = 0.66f;
                        result = new Vector3(currentExercise.sign.transform.localPosition.x-singleDigitOffset, currentExercise.sign.transform.localPosition.y, 0);
                    }
                    else {
                        result = new Vector3(currentExercise.sign.transform.localPosition.x -twoDigitOffset, currentExercise.sign.transform.localPosition.y, 0);
                    }
                    currentExercise.sign.SetActive(false);

                    resultNumber.transform.SetParent(currentExercise.transform);
                    resultNumber.transform.localPosition = result;
                    var e = Instantiate(starsFX, currentExercise.transform.position, transform.rotation);
                    e.ParticleSystemDone += OwlExercisesGame_ParticleSystemDone;
                    RegisterAnswer(true, incomingAnswer);
                }
                else {
                    if (IsUniqueBadAnswer(incomingAnswer)) {
                        badFXSoundClip.Play();
                        RegisterAnswer(false, incomingAnswer);
                        Debug.Log("Bad!");
                    }
                }
            }
        }

        private void OwlExercisesGame_ParticleSystemDone(ParticleSystemEvent target) {
			fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
        }

        void GetExercise() {
            // Refills the exercise pool once every child has been drawn, so exercises can repeat
            // across a long session.
            if (!exerciseRandom.randomRule.hasNumbersLeft()) {
                exerciseRandom.randomRule.Reset();
            }
            int exerciseIndex = test?testExerciseIndex:exerciseRandom.getRandom(false);
            exercise.setCurrentChildIndex(exerciseIndex);
            this.currentExercise = exercise.CurrentChild.GetComponent<OwlExercise>();
            this.currentExercise.ShowNumbers();
            this.currentExercise.sign.SetActive(true);
            exerciseType = (ExerciseType)exerciseIndex;

            // Resetters under the exercise run before the switch below, so the single-digit shifts
            // applied there happen after they run.
            var resets = exercise.GetComponentsInChildren<ObjectResetter>();
            foreach (var res in resets) {
                res.DoReset();
            }

			switch (exerciseType) {		
				case ExerciseType.COMPARISON:
					{
                        // Numbers[0] becomes an accepted answer and Numbers[1] one of its first
                        // nine multiples: an accepted answer of 4 gives 4, 8, …, 36.
                        int index = this.currentExercise.GetNumber();
                        this.currentExercise.Numbers[0].currentNumber = this.currentExercise.acceptedAnswers[index];
                        int[] answers = new int[9];
                        int answer = this.currentExercise.acceptedAnswers[index];
                        int diff = answer;
                        for(int i = 0; i < 9; i++) {
                            answers[i] = answer;
                            answer += diff;
                        }
                        Randomizer answerRandom = new Randomizer(answers, false);
                        this.currentExercise.Numbers[1].currentNumber = answers[answerRandom.getRandom(false)];
                        // One-digit operands move 0.45 to the left; the same shift appears in each
                        // case below.
                        if(this.currentExercise.Numbers[1].currentNumber <=9) {
							float offset = 0.45f;
                            Vector3 result = new Vector3(this.currentExercise.Numbers[1].transform.localPosition.x - offset, this.currentExercise.Numbers[1].transform.localPosition.y, 0);
                            this.currentExercise.Numbers[1].transform.localPosition = result;
                        }
						break;
					}
				case ExerciseType.HALF:
				case ExerciseType.QUARTER:
				case ExerciseType.DEVISION_TO_3:
					{
                        // These three types need just one operand, drawn from the exercise's own
                        // accepted answers through GetNumber.
                        this.currentExercise.Numbers[0].currentNumber = this.currentExercise.acceptedAnswers[this.currentExercise.GetNumber()];
                        if (this.currentExercise.Numbers[0].currentNumber <= 9) {
							float offset = 0.45f;
                            Vector3 result = new Vector3(this.currentExercise.Numbers[0].transform.localPosition.x - offset, this.currentExercise.Numbers[0].transform.localPosition.y, 0);
                            this.currentExercise.Numbers[0].transform.localPosition = result;
                        }
						break;
					}
				case ExerciseType.QUOTIENT:
					{
                        // Numbers[1] gets a value drawn from the accepted answers, and lastValue,
                        // read through getLastBlock, sets the base for nine multiples used as
                        // Numbers[0]: a lastValue of 6 gives 6, 12, …, 54.
                        Randomizer divisorRandom = new Randomizer(this.currentExercise.acceptedAnswers, false);
                        this.currentExercise.Numbers[1].currentNumber = this.currentExercise.acceptedAnswers[divisorRandom.getRandom(false)];
                        int lastValue = this.currentExercise.acceptedAnswers[divisorRandom.randomRule.getLastBlock()];
                        int[] answers = new int[9];
                        int answer = lastValue;
                        int diff = answer;
                        for(int i = 0; i < answers.Length; i++) {
                            answers[i] = answer;
                            answer += diff;
                        }
                        Randomizer dividendRandom = new Randomizer(answers, false);
                        this.currentExercise.Numbers[0].currentNumber = answers[dividendRandom.getRandom(false)];
                        if(this.currentExercise.Numbers[0].currentNumber <= 9) {
							float offset = 0.45f;
                            Vector3 result = new Vector3(this.currentExercise.Numbers[0].transform.localPosition.x - offset, this.currentExercise.Numbers[0].transform.localPosition.y, 0);
                            this.currentExercise.Numbers[0].transform.localPosition = result;
                        }
						break;
					}
			}
            // Registered only after the operands are set, once per exercise shown.
            RegisterQuestion(false);
        }
    }
}
