/*
 * Runs a sentence-completion round in which the player clicks the frame whose word type matches
 * the gap in the shown sentence. Start registers the sounds, subscribes OnFrameClick to every
 * frame and builds sentenceRandom over the list from CreateSequenceIndexes. DoAsk shows one chosen
 * sentence with all but the first of its nested sprites made transparent. A correct click fades
 * the answer in and spawns stars, whose completion event calls DoAsk again until the randomizer
 * has no draws left. canClick blocks clicks between a correct answer and the next sentence.
 */
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using EduUtils.Sound;
using EduUtils.GameUtil;
using EduUtils.Visual;
using EduUtils.Events;
using UnityEngine;
using EduUtils.Common;

namespace Games.Cap4.Game7
{
    public class SentenceWordLack : Clasa2MainGameScript<WordLackFrame>
    {
        #region References
        [Header("References")]
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public ParticleSystemCleaner starsFX;

        public WordLackFrame[] frames;
        public ObjectSequence sentence;
        #endregion

        #region Settings
        [Header("Settings")]
        [ReadOnly]
        public List<string> selectedLackTypes;
        [ReadOnly]
        public bool canClick;

        /// <summary>
        /// Sibling indexes of the chosen sentences; DoAsk uses the value drawn by sentenceRandom as
        /// a position into this list.
        /// </summary>
        private List<int> selectedLackIndexes;

        private WordLackType currentSentenceLackType;
        private Randomizer sentenceRandom;
        #endregion

        //sound effects
        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;

        public void Start()
        {
            //links audio files
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");


            //add call back frame to the frames
            foreach (WordLackFrame frame in frames)
            {
                frame.FrameClick += OnFrameClick;
            }

            // Must run before the Randomizer is built, since the randomizer is created over this
            // list.
            selectedLackIndexes = CreateSequenceIndexes();

            sentenceRandom = new Randomizer(selectedLackIndexes);

            DoAsk();
        }

        List<int> CreateSequenceIndexes()
        {
            List<int> indexes = new List<int>();
            selectedLackTypes = new List<string>();
            for (int i = 0; i < frames.Length; i++)
            {
                WordLackFrame frame = frames[i];
                //get all the sentences with the same type from  current frame
                WordLackType[] tobeFiltered = getSentencesWithType(frame);
                // Shuffling before taking the first two makes the pick random: a type with five
                // sentences contributes two of them, and a type with one sentence contributes only
                // that one.
                ArrayUtils.randomize<WordLackType>(ref tobeFiltered);
                int sentencesPerType = 2;
                for (int j = 0; j < tobeFiltered.Length; j++)
                {
                    if (j < sentencesPerType)
                    {
                        // The sibling index is relative to the sentence's own parent, and DoAsk
                        // later passes it to sentence.setCurrentChildIndex.
                        indexes.Add(tobeFiltered[j].transform.GetSiblingIndex());
                        selectedLackTypes.Add(tobeFiltered[j].wordType.ToString());
                    }
                }
            }

            return indexes;
        }

        //gets all the sentences with the same word lack type
        WordLackType[] getSentencesWithType(WordLackType type)
        {
            // The true argument includes inactive objects, so sentences on inactive objects are
            // matched too.
            WordLackType[] allLackTypes = sentence.GetComponentsInChildren<WordLackType>(true);
            List<WordLackType> sentencesWithType = new List<WordLackType>();
            foreach (var s in allLackTypes)
            {
                if (s.wordType == type.wordType)
                {
                    sentencesWithType.Add(s);
                }
            }
            return sentencesWithType.ToArray();
        }

        void DoAsk()
        {
            // Ends the game when the randomizer reports no draws left.
            if (sentenceRandom.randomRule.hasNumbersLeft() == false)
            {
                Debug.Log("Game done!");
                die();
            }
            else
            {
                sentence.setCurrentChildIndex(selectedLackIndexes[sentenceRandom.getRandom()]);

                SpriteRenderer[] sentenceChildRenderers = sentence.CurrentChild.GetComponentInChildren<ObjectSequence>().GetComponentsInChildren<SpriteRenderer>(true);

                foreach (var t in sentenceChildRenderers)
                {
                    // Every renderer except the first goes to alpha 0. This leaves the gap
                    // visible, and the DOFade(1) in OnFrameClick can later bring the answer back.
                    if (sentenceChildRenderers.First() != t)
                    {
                        Color transparent = t.color;
                        transparent.a = 0;
                        t.color = transparent;
                    }
                }

                currentSentenceLackType = sentence.CurrentChild.GetComponent<WordLackType>();
                foreach (WordLackFrame f in frames)
                {
                    // Clears the gray left on frames by wrong answers to the previous sentence.
                    f.RemoveGray();
                }

                canClick = true;
                Debug.Log(canClick);
                RegisterQuestion();
            }
        }

        void OnFrameClick(WordLackType.WordType lackWordType, WordLackFrame frame)
        {
            if (!canClick) return;
            if (lackWordType == currentSentenceLackType.wordType)
            {
                // Cleared at once, so clicks during the fade and the star effect are ignored.
                canClick = false;
                goodFXSoundClip.Play();
                Debug.Log("Good!");
                sentence.CurrentChild.GetComponentInChildren<ObjectSequence>().CurrentChild.GetComponent<SpriteRenderer>().DOFade(1, 0.35f);
                // The stars' completion event, not this method, moves on to the next sentence
                // through SentenceWordLack_ParticleSystemDone.
                Instantiate(starsFX, sentence.CurrentChild.transform.GetChild(0).transform.position, this.transform.rotation).ParticleSystemDone += SentenceWordLack_ParticleSystemDone;
                RegisterAnswer(true, frame);
            }
            else
            {
                // A wrong frame is scored, sounded and grayed only when IsUniqueBadAnswer returns
                // true for it, and clicking stays enabled.
                if (IsUniqueBadAnswer(frame))
                {
                    RegisterAnswer(false, frame);
                    badFXSoundClip.Play();
                    frame.AddGray();
                    Debug.Log("Bad!");
                }
            }
        }

        void SentenceWordLack_ParticleSystemDone(ParticleSystemEvent target)
        {
            DoAsk();
        }
    }
}
