/*
 * Runs a levelled bird game. Every round shows one random sentence of the current level and places
 * a word on each active bird. Clicking a bird whose current word name ends in "bad" counts as
 * correct and makes it fly away; each level requires currentLevelIndex + 1 such clicks. After the
 * last required click, CheckBirds waits until no bird is flying, fades, moves to the next level
 * after toAskPerLevel rounds, and calls die() once the levels run out. A wrong bird registers a
 * bad answer only on its first click.
 */
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins;
using System.Collections.Generic;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using MathUtil;
using Sirenix.OdinInspector;
using UnityEngine;
using Games.Cap3.Game5;

namespace Games.Cap3.Game6
{
    public class FlyingBirdGame: Clasa2MainGameScript<FlyingBird>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        /// <summary>
        /// Rounds per level; asked counts against it and is reset to 0 when the level changes.
        /// </summary>
        public int toAskPerLevel = 2;
        public FlyingBird[] birds;

        [ReadOnly]
        public int asked = 0;
        [ReadOnly]
        public int currentLevelIndex = 0;

        /// <summary>
        /// Built on demand from the current level's sentences and set to null on a level change, so
        /// the next level builds its own.
        /// </summary>
        private Randomizer sentenceRandom;
        private int clicksToProgress = 0;
        private int clickedThisLevel = 0;

        private bool canClick;
        private int sentenceIndex = -1;

        private FadeScreen fScreen;

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;
        
        private void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip,"SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip,"SFX");
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            
            AskQuestion();

            foreach (var bird in birds)
            {
                bird.gameObject.GetOrAddComponent<FlyingBirdMouseEvent>().MouseEvent+= doBirdClick;
            }
        }

        private void doBirdClick(FlyingBird target, MouseEventType type)
        {
            if (type == MouseEventType.CLICK)
            {
                // Clicks are ignored unless the bird's BirdHolder is active and the round accepts
                // input.
                if (target.BirdHolder.activeSelf && canClick)
                {
                    if (target.Word.CurrentChild.name.EndsWith("bad"))
                    {
                        goodFXSoundClip.Play();

                        Debug.Log("Good click");
                        RegisterAnswer(true, target);
                        target.DoFlyAway();
                        clickedThisLevel++;
                        // At level index 2, three clicks are needed; the first two each register
                        // another question.
                        if (clickedThisLevel < clicksToProgress)
                        {
                            RegisterQuestion(true);
                        }
                        else
                        {
                            canClick = false;
                            StartCoroutine(CheckBirds());
                        }
                    }
                    else if (IsUniqueBadAnswer(target))
                    {
                        RegisterAnswer(false, target);
                        Debug.Log("Bad click");
                        badFXSoundClip.Play();
                    }
                }
            }
        }

        IEnumerator CheckBirds()
        {
            bool hasBirdsInAir = true;
            // Checks once per frame until every bird has stopped flying.
            while (hasBirdsInAir)
            {
                hasBirdsInAir = false;
                foreach (var bird in birds)
                {
                    if (bird.isFlying)
                    {
                        hasBirdsInAir = true;
                    }
                }

                if (hasBirdsInAir)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            fScreen.FadeInOut(FADE_IN_OUT_DURATION);
            yield return new WaitForSeconds(FADE_IN_OUT_DURATION);

            // With toAskPerLevel 2, the level advances after its second round.
            if (asked >= toAskPerLevel)
            {
                asked = 0;
                currentLevelIndex++;
                sentenceRandom = null;
            }

            // The number of levels is the number of children of birds[0].Level.
            if (currentLevelIndex >= birds[0].Level.children.Length)
            {
                fScreen.KillFade(FadeState.VISIBLE, false);
                Debug.Log("end game");
                die();
            }
            else
            {
                AskQuestion();
            }
        }

        private void AskQuestion()
        {
            RegisterQuestion(false);
            canClick = true;

            foreach (var bird in birds)
            {
                bird.Level.setCurrentChildIndex(currentLevelIndex);
            }

            if (sentenceRandom == null)
            {
                sentenceRandom = new Randomizer(birds[0].Level.GetCurrentSavedComponent<ObjectSequence>().children);
            }

            sentenceIndex = sentenceRandom.getRandom();
            foreach (var bird in birds)
            {
                bird.Reset();
                // All birds are reset and hidden. The loop below shows the first N birds, where N
                // is the number of word children, giving bird i word i, so birds must have at
                // least N entries.
                bird.gameObject.SetActive(false);
                bird.Sentence.setCurrentChildIndex(sentenceIndex);
            }

            for (int i = 0; i < birds[0].Word.children.Length; i++)
            {
                birds[i].gameObject.SetActive(true);
                birds[i].Word.setCurrentChildIndex(i);
            }

            clickedThisLevel = 0;
            // Level index 0 needs one correct click, index 1 needs two, and so on.
            clicksToProgress = currentLevelIndex + 1;
            
            asked++;
        }
    }
    
    public class FlyingBirdMouseEvent : GenericMouseEvent<FlyingBird>
    {}
}
