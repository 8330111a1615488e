/*
 * Runs a punctuation game: a sentence with gaps is shown, and for each gap in turn the player
 * clicks the button carrying the right sign. Start arranges the sentence sets by index with slot 1
 * empty, builds randomizers for the set and for each set's sentences, and hooks the buttons.
 * AskQuestion picks a set and a sentence, then styles the marks, buttons and picture by the set
 * index, and AskMark makes the current mark blink. A right sign reveals the mark and moves on.
 * After the last mark the game fades to a new sentence, or ends once toAsk sentences have been
 * shown.
 */
using Games.Cap9.Game3;
using Games.Cap9.Game4;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EduUtils;
using EduUtils.GameUtil;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using EduUtils.Sound;
using EduUtils.Events;

namespace Games.Cap9.Game4
{
    public class PunctuationGame : Clasa2MainGameScript<string>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public PunctuationSentence[] sentenceSet0;
        public PunctuationSentence[] sentenceSet2;
        public PunctuationSentence[] sentenceSet3;

        [ReadOnly]
        public PunctuationSentence currentSentence;

        public PunctuationPlaceHolder[] buttons;
        public ObjectSequence Image;

        /// <summary>
        /// Number of sentences per game. After the last mark of a sentence the game ends once asked
        /// has reached this value, so 3 means three sentences.
        /// </summary>
        public int toAsk = 3;

        [ReadOnly]
        public int asked = 0;

        private FadeScreen fScreen;
        private PunctuationSentence[][] sentences;
        private Randomizer[] sentenceRandomList;
        private Randomizer setRandom;

        /// <summary>
        /// Index in currentSentence.marks of the gap being asked; it is reset to 0 for each
        /// sentence.
        /// </summary>
        private int markIndex;

        /// <summary>
        /// False from a right click until AskMark runs again, so clicks during the fade are
        /// ignored.
        /// </summary>
        private bool canClick;

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;
        void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip);
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip);

            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");

            // The slot position is the set index used for symbol and picture children. Slot 1 is
            // null, and sets 2 and 3 keep indices 2 and 3.
            sentences = new PunctuationSentence[][]
            {
                sentenceSet0,
                null,
                sentenceSet2,
                sentenceSet3,
            };

            sentenceRandomList = new Randomizer[sentences.Length];
            // setRandom draws over all four slots, the null one included. Per-set randomizers
            // exist only for the non-null slots.
            setRandom = new Randomizer(sentences, false);

            for (int i = 0; i < sentences.Length; i++)
            {
                if (sentences[i] != null)
                {
                    sentenceRandomList[i] = new Randomizer(sentences[i], false);
                }
            }

            foreach (var item in buttons)
            {
                // enforceSign checks and shows each button's sign, throwing at start on a sign
                // outside the allowed list.
                item.enforceSign();
                item.gameObject.GetOrAddComponent<PunctuationMouseEvent>().MouseEvent += DoPunctuationClick;
            }

            AskQuestion();
        }



        void DoPunctuationClick(PunctuationPlaceHolder target, MouseEventType type)
        {
            if (type == MouseEventType.CLICK)
            {
                if (canClick)
                {
                    // A button is right when its sign equals the current mark's sign.
                    if (target.sign == currentSentence.marks[markIndex].sign)
                    {
                        RegisterAnswer(true, target.sign);
                        Debug.Log("good click");
                        goodFXSoundClip.Play();
                        canClick = false;
                        // The answered mark switches its symbol to child 1 and shows its sign.
                        currentSentence.marks[markIndex].symbol.setCurrentChildIndex(1);
                        currentSentence.marks[markIndex].signSequence.gameObject.SetActive(true);
                        markIndex++;
                        if (markIndex < currentSentence.marks.Length)
                        {
                            AskMark();
                        }
                        else
                        {
                            // asked already counts this sentence, so with toAsk 3 the third
                            // completed sentence ends the game.
                            if (asked < toAsk)
                            {
                                StartCoroutine(DoFade());
                            }
                            else
                            {
                                die();
                                Debug.Log("end game!");
                            }
                        }
                    }
                    else if (IsUniqueBadAnswer(target.sign))
                    {
                        // Wrong signs are registered and sounded only when IsUniqueBadAnswer
                        // accepts them.
                        RegisterAnswer(false, target.sign);
                        Debug.Log("bad click");
                        badFXSoundClip.Play();
                    }
                }
            }
        }

        /// <summary>
        /// The next sentence is set up after waiting FADE_IN_OUT_DURATION seconds, not on a fade
        /// event.
        /// </summary>
        IEnumerator DoFade()
        {
            fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);

            yield return new WaitForSeconds(FADE_IN_OUT_DURATION);

            AskQuestion();
        }

        /// <summary>
        /// Hides all sentences, then picks a set and a sentence. It resets the marks and restyles
        /// the symbols, buttons and picture for the set before asking the first mark.
        /// </summary>
        void AskQuestion()
        {
            foreach (var sentenceSet in sentences)
            {
                if (sentenceSet != null)
                {
                    foreach (var item in sentenceSet)
                    {
                        item.gameObject.SetActive(false);
                    }
                }
            }

            int setIndex = setRandom.getRandom(false);

            // Landing on the null slot draws once more.
            if(sentences[setIndex] == null)
            {
                setIndex = setRandom.getRandom(false);
            }

            int sentenceIndex = sentenceRandomList[setIndex].getRandom(false);

            currentSentence = sentences[setIndex][sentenceIndex];
            currentSentence.gameObject.SetActive(true);

            foreach (var mark in currentSentence.marks)
            {
                // Each mark's sign is re-checked and shown, but it stays hidden until answered.
                mark.enforceSign();
                mark.signSequence.gameObject.SetActive(false);
                // Both saved sequences of each mark and the current saved sequence of each button
                // switch to child setIndex, so their look follows the set.
                mark.symbol.GetSavedComponentAt<ObjectSequence>(0).setCurrentChildIndex(setIndex);
                mark.symbol.GetSavedComponentAt<ObjectSequence>(1).setCurrentChildIndex(setIndex);
            }

            foreach (var button in buttons)
            {
                button.symbol.GetCurrentSavedComponent<ObjectSequence>().setCurrentChildIndex(setIndex);
            }

            // Pictures are laid out three per set slot; for example, set 2, sentence 1 shows child
            // 7.
            Image.setCurrentChildIndex(setIndex * 3 + sentenceIndex);

            markIndex = 0;
            // Counts sentences, not marks.
            asked++;

            AskMark();
        }

        /// <summary>
        /// Only the current mark's blinker blinks, chosen by reference comparison. Each mark is
        /// registered as its own question.
        /// </summary>
        void AskMark()
        {
            foreach (var mark in currentSentence.marks)
            {
                mark.symbol.GetSavedComponentAt<ObjectSequence>(0).GetCurrentSavedComponent<Blinker>().blink = (mark == currentSentence.marks[markIndex]);
            }

            canClick = true;
            RegisterQuestion(false);
        }
    }
}
