/*
 * Runs a round-based game: a random figure is shown with a question bubble, the player selects
 * parts of it and then presses a check button. Ask picks the figure and an unused, accepted
 * question, passes the question index to that figure's Shape and counts it. DoCheck asks
 * Shape.isGoodAnswer and either plays a star effect or registers a wrong answer. When the stars
 * finish, the game either ends or fades the screen; the fade reloads a question while the screen
 * is covered and re-enables clicking once it is clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using Games.Shared;
using UnityEngine;

namespace Games.Cap8.Game5
{
    public class SoseticaShapes : Clasa2MainGameScript<int>
    {
        public int toAsk;

        [ReadOnly]
        public int asked;

        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public ParticleSystemEvent starsFX;
        public ObjectSequence bubble, shape, soseticaFace;
        public GameObject checkButton;

        public bool testMode;

        [Header("Testing mode settings")]
        public int shapeIndex = 0;

        public int questionIndex = 0;
        
        [SerializeField]
        private List<string> UsedQuestions = new List<string>();

        private FadeScreen fScreen;

        /// <summary>
        /// Gates the check button. It is cleared on a correct answer and set again only when the
        /// fade reaches INVISIBLE.
        /// </summary>
        private bool canClick = true;

        private Randomizer shapeRandom;
        private Shape currentShape;

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;

        // Use this for initialization
        public void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            checkButton.AddComponent<MouseEventSystem>().MouseEvent +=
                DoCheck;

            // Built over shape's children so that a figure index can be drawn each round.
            shapeRandom = new Randomizer(shape.children);

            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            fScreen.FadeEvent += FScreen_FadeEvent;

            MouseEventProccessor.Instance.captureMouseMouveEvents = true;

            Ask();
        }

        private void FScreen_FadeEvent(FadeScreen target, FadeState state)
        {
            if (state == FadeState.VISIBLE)
            {
                Ask();
            }

            if (state == FadeState.INVISIBLE)
            {
                canClick = true;
                currentShape.canClick = true;
            }
        }

        private void DoCheck(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.CLICK && canClick)
            {

                // On success both this script's gate and the figure's gate close, so no selection
                // changes or further checks count while the stars play.
                if (currentShape.isGoodAnswer())
                {
                    canClick = false;
                    currentShape.canClick = false;
                    Debug.Log("GOOD!");
                    goodFXSoundClip.Play();
                    soseticaFace.setCurrentChildIndex(1);
                    
                    // The next step waits for the particle system's done event rather than a
                    // timer.
                    Instantiate(starsFX, currentShape.transform.position, transform.rotation).ParticleSystemDone +=
                        SoseticaShapes_ParticleSystemDone;

                    RegisterAnswer(true, currentShape.selectedShapes.Count);
                    return;
                }

                // A wrong selection is registered only if IsUniqueBadAnswer accepts its count. The
                // selection is left in place so the player can adjust it.
                if (IsUniqueBadAnswer(currentShape.selectedShapes.Count)) {
                    RegisterAnswer(false, currentShape.selectedShapes.Count);
                    Debug.Log("BAD!");
                    badFXSoundClip.Play();
                    soseticaFace.setCurrentChildIndex(2);
                }
            }
        }

        private void SoseticaShapes_ParticleSystemDone(ParticleSystemEvent target)
        {
            soseticaFace.setCurrentChildIndex(0);

            // This check runs before fading, so the last correct answer ends the game without
            // loading another question.
            if (asked >= toAsk)
            {
                Debug.Log("GAME DONE!");
                die();
                return;
            }
            
            fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
        }

        private void Ask()
        {
            // Ask runs from Start and again each time the fade covers the screen. In testMode the
            // inspector's shapeIndex replaces the random figure.
            shape.setCurrentChildIndex(testMode ? shapeIndex : shapeRandom.getRandom());

            currentShape = shape.CurrentChild.GetComponent<Shape>();
            currentShape.canClick = true;

            // This randomizer is built anew on each call over the current figure's definitions.
            // Indices whose definition is not accepted are blocked so they are never drawn.
            Randomizer questionRandom = new Randomizer(currentShape.questionDefintions);
            int index;
            string questionName;

            for (int i = 0; i < currentShape.questionDefintions.Count; i++)
            {
                if (!currentShape.questionDefintions[i].accepted)
                {
                    questionRandom.randomRule.addBlock(i);
                }
            }

            // The drawn index names a bubble child, so bubble's children must be in the same order
            // as each figure's definitions. Drawing repeats until it finds an unused name, so the
            // chosen figure must still have an accepted question that has not been used.
            do
            {
                index = questionRandom.getRandom();
                questionName = bubble.children[index].name;
            } while (UsedQuestions.Contains(questionName));

            bubble.setCurrentChildIndex(index);
            UsedQuestions.Add(questionName);
            // Shape.isGoodAnswer looks up its question text at this index in its own questions
            // array.
            currentShape.selectedQuestion = index;

            // asked counts the question being loaded, so the game ends after toAsk answers.
            asked++;
            RegisterQuestion(false);
        }
	}
}
