/*
 * Runs a clock-setting loop. Each question shows a bubble from bubbleQuestions with a drawn hour,
 * plus drawn minutes when the bubble has a minute display, and the player turns the clock needles
 * and presses check. Clock_OnClockSet keeps the latest needle values, and DoCheck compares them
 * with the asked hour and with a minute rule chosen by bubble index. A correct time locks the
 * check button, snaps the hour needle and plays stars. When the stars finish, asked grows and the
 * game either ends or fades, and the fully visible fade resets the clock and asks again.
 */
using DG.Tweening;
using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using UnityEngine;
using Common = EduUtils.Common;

namespace Games.Cap10.Game5 {
    public class ClockLearnGame : Clasa2MainGameScript<string> {

        [Header("General references")]
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public ParticleSystemEvent starsFX;

        public Clock clock;
        public GameObject checkButton;

        public ObjectSequence bubbleQuestions;

        [Header("Test settings")]
        public bool tesMode;
        public int testQuestionIndex;
        public int test_hour;
        public int test_minutes;

        [Header("General settings")]
        public int toAsk;

        [ReadOnly]
        public int asked;

        [SerializeField]
        bool askingForHalf;
        [SerializeField]
        bool askingForQuarter;
        [SerializeField]
        bool askingForFixedHour;
        Randomizer questionRandom;
        Randomizer hourRandom;
        Randomizer minutesRandom;
        FadeScreen fScreen;

        int askedHour;
        int askedMinutes;

        /// <summary>
        /// Hours are stored as a pair, and an asked hour matches when it equals either entry, so 3
        /// matches { 15, 3 }.
        /// </summary>
        readonly int[] defaultClockHours = new int[] { 15, 3 };
        int[] currentClockHours;
        int[] minutes;
        int[] hours;
        int currentClockMinutes;
        readonly int defaultClockMinutes = 0;
        bool canClick = true;

        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;

        public void Start() {
            EduUtils.Sound.SoundManager.reset();
            goodFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(badFXClip, "SFX");

            // minutes holds 5 to 55 in steps of 5 and hours holds 1 to 23, and the randomizers
            // draw indices into these arrays.
            minutes = GetMinutes();
            hours = GetHours();

            hourRandom = new Randomizer(hours);
            minutesRandom = new Randomizer(minutes);
            questionRandom = new Randomizer(bubbleQuestions.children);

            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground99");
            fScreen.FadeEvent += new FadeScreen.FadeDeleage(FScreen_FadeEvent);

            checkButton.AddComponent<MouseEventSystem>().MouseEvent += DoCheck;
            clock.OnClockSet += new UnityEngine.Events.UnityAction<HourNeedle, MinutesNeedle>(Clock_OnClockSet);

            currentClockHours = new int[] { 15, 3 };
            currentClockMinutes = defaultClockMinutes;

            DoAsk();
        }

        private void FScreen_FadeEvent(FadeScreen target, FadeState state) {
            // Input comes back only once the fade has fully cleared, while the clock reset and the
            // next question happen while the screen is covered.
            if(state == FadeState.INVISIBLE) {
                canClick = true;
            } else if(state == FadeState.VISIBLE) {

                currentClockHours = defaultClockHours;
                currentClockMinutes = defaultClockMinutes;

                clock.DoReset();
                DoAsk();
            }
        }

        private void Clock_OnClockSet(HourNeedle hour, MinutesNeedle minutes) {
            currentClockHours = hour.currentHours;
            currentClockMinutes = minutes.currentMinutes;
        }

        void DoAsk() {


            CheckRandomizers();

            int index = tesMode ? testQuestionIndex : questionRandom.getRandom(false);

            bubbleQuestions.setCurrentChildIndex(tesMode ? testQuestionIndex : index);
            var currentBubble = bubbleQuestions.CurrentChild.GetComponent<Question>();


            int currentHour = hours[hourRandom.getRandom(false)];
            int currentMinutes = 0;

            currentBubble.numbers[0].currentNumber = tesMode ? test_hour : currentHour;

            int minX = 20;
            int halfTh = 3;
            int quarterTh = 4;
            int fixedTh = 0;


            // A bubble without a minute display leaves currentMinutes at 0. For bubble 1, minutes
            // are redrawn until they reach at least 20, and the randomizer is reset whenever it
            // runs out so the loop can keep drawing.
            if(currentBubble.numbers[1] != null) {
                switch(index) {
                    case 1:

                        do {
                            if(!minutesRandom.randomRule.hasNumbersLeft()) {
                                minutesRandom.randomRule.Reset();
                            }

                            currentMinutes = minutes[minutesRandom.getRandom(false)];

                        } while(currentMinutes < minX);

                        break;

                    default:

                        currentMinutes = minutes[minutesRandom.getRandom(false)];
                        break;

                }

                currentBubble.numbers[1].currentNumber = tesMode ? test_minutes : currentMinutes;
            }


            // Single-digit numbers get a left offset, so hour 7 sets the first flag and minutes 5
            // set the second.
            bool applyOffsetX1 = currentBubble.numbers[0].currentNumber < 10;
            bool applyOffsetX2 = false;
            if(currentBubble.numbers[1] != null && currentBubble.numbers[1].currentNumber < 10) {
                applyOffsetX2 = true;
            }

            currentBubble.SetOffset(applyOffsetX1, applyOffsetX2);

            askedHour = tesMode ? test_hour : currentHour;
            askedMinutes = tesMode ? test_minutes : currentMinutes;

            // The bubble index picks the minute rule that DoCheck uses: index 3 requires 30, index
            // 4 checks against halfIndexes, index 0 requires 0, and any other index requires the
            // exact asked minutes.
            askingForHalf = index == halfTh;
            askingForQuarter = index == quarterTh;
            askingForFixedHour = index == fixedTh;
            RegisterQuestion(false);
        }

        void CheckRandomizers() {
            // Each randomizer is reset once it has nothing left, before DoAsk draws from it.
            if(!hourRandom.randomRule.hasNumbersLeft()) {
                hourRandom.randomRule.Reset();
            }

            if(!minutesRandom.randomRule.hasNumbersLeft()) {
                minutesRandom.randomRule.Reset();
            }

            if(!questionRandom.randomRule.hasNumbersLeft()) {
                questionRandom.randomRule.Reset();
            }
        }

        void DoCheck(GameObject target, MouseEventType type) {
            if(type == MouseEventType.MOUSE_UP) {
                if(!canClick) return;

                bool sameHour = ((System.Array.IndexOf(currentClockHours, askedHour) == -1)) ? false : true;

                int[] halfIndexes = new int[] { 15, 3 };


                bool sameMinutes;

                if(askingForHalf) {
                    sameMinutes = this.currentClockMinutes == 30;
                } else if(askingForQuarter) {

                    sameMinutes = (System.Array.IndexOf(halfIndexes, this.currentClockMinutes) == -1) ? false : true;
                } else if(askingForFixedHour) {
                    sameMinutes = (this.currentClockMinutes == 0);
                } else {
                    sameMinutes = this.askedMinutes == this.currentClockMinutes;
                }

                // The time string, for example 15 : 30, is both logged and registered as the
                // answer, and repeated wrong strings are ignored.
                string timeString = this.currentClockHours[0] + " : " + this.currentClockMinutes;
                Debug.Log(timeString);
                if(sameHour && sameMinutes) {
                    canClick = false;
                    Debug.Log("GOOD!");

                    goodFXSoundClip.Play();

                    RegisterAnswer(true, timeString);

                    GameObject.Instantiate(starsFX, Vector3.zero, transform.rotation).ParticleSystemDone += ClockLearnGame_ParticleSystemDone;

                    // The minute needle's angle is turned into 5-minute steps of 30 degrees each,
                    // so a rotation of 270 gives (360 - 270) / 30 = 3, which is 15 minutes, and a
                    // result of 60 wraps to 0. The hour needle is then turned back by 30 degrees
                    // times that fraction of an hour, which here is 7.5 degrees.
                    int snappedMinutes = Mathf.RoundToInt((360 - clock.minutesNeedle.transform.get2DRotation()) / 30) * 5;

                    snappedMinutes = (snappedMinutes == 60) ? 0 : snappedMinutes;

                    float rotateAmount = 30f * (snappedMinutes / 60f);

                    clock.hourNeedle.transform.set2DRotation(clock.hourNeedle.transform.get2DRotation() - rotateAmount);

                } else {
                    if(!IsUniqueBadAnswer(timeString)) {
                        return;
                    }
                    RegisterAnswer(false, timeString);
                    Debug.Log("BAD!");
                    badFXSoundClip.Play();
                }
            }
        }

        private void ClockLearnGame_ParticleSystemDone(ParticleSystemEvent target) {
            // asked is counted here, after the stars finish, and not when the question is asked.
            asked++;
            if(asked >= toAsk) {
                Debug.Log("END GAME!");
                die();
            } else {
                fScreen.FadeInOut(FADE_IN_OUT_DURATION, 1f);
            }

        }

        int[] GetMinutes() {
            int currentMinute = 5;
            var minutes = new int[11];
            for(int i = 0; i < 11; i++) {
                minutes[i] = currentMinute;
                currentMinute += 5;
            }

            return minutes;
        }

        /// <summary>
        /// Filling index i - 1 from i gives hours[0] = 1 through hours[22] = 23.
        /// </summary>
        int[] GetHours() {
            var hours = new int[23];
            for(int i = 1; i <= hours.Length; i++) {
                hours[i - 1] = i;
            }

            return hours;
        }
    }
}
