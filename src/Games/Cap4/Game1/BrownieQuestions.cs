/*
 * Runs rounds of a question-word matching game. Each round spawns one random sentence variant and
 * fades it in, then gives every question bubble a random child. The player must then match the
 * bubbles in order by clicking frames inside the sentence. DoAsk builds each round and resets step
 * to the first bubble. OnQuestionFrameClick checks the clicked frame against the bubble at step
 * and advances step on a correct click. After the last bubble, a star effect plays; when it
 * completes, the game either ends or fades the sentence out and calls DoAsk again.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;
using UnityEngine.Events;

namespace Games.Cap4.Game1
{
    /// <summary>
    /// Description: Identify the interrogative words.
    /// Objectives: Identifying the question words.
    /// </summary>
    public class BrownieQuestions : Clasa2MainGameScript<BrownieQuestion>
    {
        [Header("Sounds")]
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        [Header("Prefabs")]
        public ParticleSystemCleaner starsFX;
        public ObjectSequence[] bubbleQuestions;
        public ObjectSequence sentencePrefab;
        public ObjectSequence[] mouthSequences;

        /// <summary>
        /// Rounds are counted when a sentence is asked, so the game ends after the toAsk-th
        /// sentence.
        /// </summary>
        public int toAsk;
        [ReadOnly]
        public int asked;

        /// <summary>
        /// Instance of sentencePrefab for the current sentence; each DoAsk destroys it and builds a
        /// new one.
        /// </summary>
        private ObjectSequence currentSequence;
        private Randomizer sentenceRandom, bubbleQuestionRandom;
        private BrownieQuestion currentQuestion;
        /// <summary>
        /// Index into both bubbleQuestions and mouthSequences for the bubble being answered; DoAsk
        /// resets it to 0 for each sentence.
        /// </summary>
        private int step = 0;

        /// <summary>
        /// Fade effect on the chosen sentence child; the fade-in tween drives _Fade to 0 and the
        /// fade-out tween drives it to 1.
        /// </summary>
        private _2dxFX_NewTeleportation sentence2dx_FX;
        private SoundClip goodFXSoundClip, badFXSoundClip;

        public void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            sentenceRandom = new Randomizer(sentencePrefab.children);
            // The bubble draws use only the first bubble's child list, and the drawn index is
            // applied to every bubble, so all bubbles must hold the same children in the same
            // order.
            bubbleQuestionRandom = new Randomizer(bubbleQuestions[0].children);

            DoAsk();
        }

        private void DoAsk()
        {
            step = 0;

            // Null only before the first sentence.
            if (currentSequence != null)
            {
                Destroy(currentSequence.gameObject);
            }

            // Set sentence
            currentSequence = Instantiate(sentencePrefab);
            currentSequence.setCurrentChildIndex(sentenceRandom.getRandom());

            // Cache 2d effects
            sentence2dx_FX = currentSequence.CurrentChild.GetComponent<_2dxFX_NewTeleportation>();

            // Fade in
            DOTween.To(
                () => sentence2dx_FX._Fade,
                x => sentence2dx_FX._Fade = x,
                0,
                1
            ).SetDelay(0.5f).OnComplete(() =>
            {
                // Make frames interactable
                foreach (QuestionFrame questionFrame in currentSequence.GetComponentsInChildren<QuestionFrame>())
                {
                    // Frames become clickable only after the fade-in completes, so clicks on a
                    // sentence that is still appearing are ignored; the handlers are attached to
                    // the new instance's frames each round.
                    questionFrame.interactable = true;
                    questionFrame.OnQuestionFrameClick += OnQuestionFrameClick;
                }
            });

            // Set question bubble
            bubbleQuestionRandom.randomRule.Reset();

            // Set mouth
            foreach (var mouth in mouthSequences)
            {
                // Every mouth starts each sentence on child 0; a correct answer switches that
                // bubble's mouth to child 1 and a wrong one to child 2.
                mouth.setCurrentChildIndex(0);
            }

            foreach (var question in bubbleQuestions)
            {
                // Draws come from the pool reset just above, so each sentence starts from a full
                // pool.
                question.setCurrentChildIndex(bubbleQuestionRandom.getRandom());
            }

            // The expected answer is the BrownieQuestion on the first bubble's chosen child.
            currentQuestion = bubbleQuestions[step].CurrentChild.GetComponent<BrownieQuestion>();
            DoBlink(bubbleQuestions[step]);

            // Counted once per sentence, not per bubble; BrownieQuestions_ParticleSystemDone
            // compares it with toAsk.
            asked++;
            RegisterQuestion();
        }

        private void OnQuestionFrameClick(BrownieQuestion.Question question, QuestionFrame frame)
        {
            // Only the category value is compared, so any frame tagged with the same word as the
            // current bubble is accepted.
            if (currentQuestion.question == question)
            {
                // Kill all tweens
                DOTween.KillAll();

                // Mark
                frame.GetComponent<SpriteRenderer>().DOFade(0.35f, 0.35f);
                // KillAll above also ends the answered bubble's looping blink, whose OnKill
                // callbacks set it back to white. This frame fade starts after KillAll, so it
                // survives and the frame stays dimmed at alpha 0.35.
                frame.interactable = false;

                goodFXSoundClip.Play();

                // Set mouth
                mouthSequences[step].setCurrentChildIndex(1);

                // Register answer
                RegisterAnswer(true, currentQuestion);

                // True on the last bubble; with three bubbles, steps 0 and 1 advance and step 2
                // finishes the sentence.
                if (step >= bubbleQuestions.Length - 1)
                {
                    Debug.Log("Match done!");

                    // The sentence's other frames take no clicks until the next sentence fades in.
                    foreach (QuestionFrame questionFrame in currentSequence.GetComponentsInChildren<QuestionFrame>())
                    {
                        questionFrame.interactable = false;
                    }

                    // The next sentence, or the end of the game, waits for this effect to report
                    // completion.
                    ParticleSystemCleaner stars = Instantiate(starsFX, Vector3.zero, this.transform.rotation);
                    stars.ParticleSystemDone += BrownieQuestions_ParticleSystemDone;
                }
                else
                {
                    // Go to next
                    step++;
                    // The new bubble's blink starts after KillAll has ended the previous one, so
                    // only one bubble blinks at a time.
                    currentQuestion = bubbleQuestions[step].CurrentChild.GetComponent<BrownieQuestion>();
                    DoBlink(bubbleQuestions[step]);
                }
            }
            else
            {
                // If we already had an unique bad answer exit
                if (!IsUniqueBadAnswer(currentQuestion))
                {
                    // When IsUniqueBadAnswer returns false, nothing is registered, played or
                    // changed for this click.
                    return;
                }

                mouthSequences[step].setCurrentChildIndex(2);
                RegisterAnswer(false, currentQuestion);
                badFXSoundClip.Play();
                Debug.Log("Bad!");
            }
        }

        private void BrownieQuestions_ParticleSystemDone(ParticleSystemEvent target)
        {
            // Example: with toAsk 3, DoAsk has raised asked to 3 by the third sentence, so that
            // sentence's stars end the game instead of fading out.
            if (asked >= toAsk)
            {
                Debug.Log("Game done!");
                die();
                return;
            }

            // Fade out
            DOTween.To(
                () => sentence2dx_FX._Fade,
                x => sentence2dx_FX._Fade = x,
                1,
                0.5f
            ).OnComplete(DoAsk);
        }

        /// <summary>
        /// Pulses the bubble and its chosen child toward half alpha in endless restarting loops.
        /// The loops end only when killed, here by DOTween.KillAll on a correct answer, and their
        /// OnKill callbacks then restore full white.
        /// </summary>
        private void DoBlink(ObjectSequence target)
        {
            // Cache sprites
            SpriteRenderer bubbleRenderer = target.GetComponent<SpriteRenderer>();
            SpriteRenderer bubbleQuestionRenderer = target.CurrentChild.GetComponent<SpriteRenderer>();

            bubbleRenderer.DOFade(0.5f, 0.5f).SetLoops(-1).OnKill(() =>
            {
                bubbleRenderer.color = Color.white;
            });

            bubbleQuestionRenderer.DOFade(0.5f, 0.5f).SetLoops(-1).OnKill(() =>
            {
                bubbleQuestionRenderer.color = Color.white;
            });
        }
    }
}
