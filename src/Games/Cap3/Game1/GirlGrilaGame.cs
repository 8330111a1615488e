/*
 * Runs a multiple-choice round. question shows a random child, and each answer button shows the
 * same child index plus a nested sequence whose child index picks one answer; indices 0 and 1
 * count as correct. A correct click locks input and spawns the stars effect. When the effect
 * finishes, die() is called once asked reaches toAsk; otherwise the fade screen fades in and out,
 * and its INVISIBLE event asks the next question. A wrong click counts once per button per
 * question.
 */
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Games.Cap3.Game1
{
    public class GirlGrilaGame : Clasa2MainGameScript<ObjectSequence>
    {
        public ParticleSystemEvent starsFx;
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public ObjectSequence question;
        public ObjectSequence[] answerButtons;

        /// <summary>
        /// Number of questions before the game ends; asked is compared with it after each stars
        /// effect.
        /// </summary>
        public int toAsk = 5;

        [ReadOnly]
        public int asked;
        private bool canClick;

        private Randomizer qRandom;
        private FadeScreen fScreen;

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;

        private void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            qRandom = new Randomizer(question.children, false);

            foreach(var button in answerButtons)
            {
                button.gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += doClick;
            }

            AskQuestion();

            fScreen.FadeEvent += FScreen_FadeEvent;
        }

        private void FScreen_FadeEvent(FadeScreen target, FadeState state)
        {
            if(state == FadeState.INVISIBLE)
                AskQuestion();
        }

        private void doClick(ObjectSequence target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_UP && canClick)
            {
                // Nested child indices 0 and 1 are correct answers; any higher index is wrong.
                if(target.GetCurrentSavedComponent<ObjectSequence>().CurrentChildIndex < 2)
                {
                    RegisterAnswer(true, target);
                    Debug.Log("good click");
                    goodFXSoundClip.Play();
                    canClick = false;
                    var particle = Instantiate(starsFx, Vector3.zero, transform.rotation);
                    particle.ParticleSystemDone += GirlGrilaGame_ParticleSystemDone;
                }
                else
                {
                    // Repeated clicks on the same wrong button are ignored.
                    if(IsUniqueBadAnswer(target))
                    {
                        RegisterAnswer(false, target);
                        Debug.Log("bad click");
                        badFXSoundClip.Play();
                    }
                }
            }
        }

        private void GirlGrilaGame_ParticleSystemDone(ParticleSystemEvent target)
        {
            if (asked >= toAsk)
            {
                Debug.Log("end game!");
                die();
                return;
            }

            // The next question comes from FScreen_FadeEvent once the fade reaches INVISIBLE.
            fScreen.FadeInOut(1f, 0.5f);
        }

        private void AskQuestion()
        {
            //get the question
            var questionNr = qRandom.getRandom(false);

            //get the answers
            var rnd = new Randomizer(2, 4, false);
            // Holds one correct index, 0 or 1 with even odds, plus two wrong indices from the 2–4
            // randomizer. The array has three entries, so there can be at most three answer
            // buttons.
            int[] answerIndx = new int[] { UnityEngine.Random.Range(0f, 1f) < 0.5f ? 0 : 1, rnd.getRandom(false), rnd.getRandom(false) };

            //setup stuff
            question.setCurrentChildIndex(questionNr);

            // Shuffled so that the correct answer lands on a random button.
            ArrayUtils.randomize(ref answerIndx);
            Debug.Log(ArrayUtils.ArrayToString(answerIndx));
            for (int i = 0; i < answerButtons.Length; i++)
            {
                // Each button first switches to the question's child, then that child's nested
                // sequence shows the chosen answer.
                answerButtons[i].setCurrentChildIndex(questionNr);
                answerButtons[i].GetCurrentSavedComponent<ObjectSequence>().setCurrentChildIndex(answerIndx[i]);
            }

            canClick = true;
            asked++;
            RegisterQuestion(false);
        }
    }
}
