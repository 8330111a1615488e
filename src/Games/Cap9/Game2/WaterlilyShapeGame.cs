/*
 * Runs a counting question: a level prefab appears on the left and its answer prefab on the right,
 * and the player types the difference between their active shape counts. A correct number replaces
 * the right shape with a copy of the left one and starts a stars effect. When the effect ends, the
 * game either finishes after toAsk questions or fades the screen. The fade handler asks the next
 * question while the screen is covered and re-enables typing once it clears, so canType stays
 * false from a correct answer until the new question is visible.
 */
using System.Collections.Generic;
using UnityEngine;
using EduUtils;
using EduUtils.GameUtil;
using EduUtils.Events;
using EduUtils.Visual.FadeScreen;
using EduUtils.Visual;
using EduUtils.Sound;
using MathUtil;
using System;

namespace Games.Cap9.Game2
{
    public class WaterlilyShapeGame : Clasa2MainGameScript<int>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public ObjectSequence character;

        public ParticleSystemEvent starsFX;

        public Transform rightPosition;
        public Transform leftPosition;

        public GameObject[] shapePrefabs;

        public MultidimensionalShapeArray[] arr;

        public MathKeyboard keyboard;

        /// <summary>
        /// Indexes arr with no bound check, so arr needs enough levels for toAsk. With toAsk 7 the
        /// levels take 3, 2 and 2 questions, which needs three entries.
        /// </summary>
        public int levelIndex = 0;
        public int toAsk;

        /// <summary>
        /// Incremented by each DoAsk and compared with toAsk once the stars effect of a correct
        /// answer ends.
        /// </summary>
        [ReadOnly]
        public int asked;

        /// <summary>
        /// The counter check in FScreen_FadeEvent means the first level gets one more question than
        /// later ones.
        /// </summary>
        private int askPerLevel = 2;

        private bool canType = false;

        /// <summary>
        /// Draws entries of the current level. Setting it to null makes DoAsk build a new one for
        /// the next level.
        /// </summary>
        private Randomizer levelRandom;

        private GameObject _leftShape;
        private GameObject _rightShape;

        /// <summary>
        /// Questions already asked in the current level, counted by the fade handler.
        /// </summary>
        private int currentAsked;

        private FadeScreen fScreen;

        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;
        public void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip);
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip);

            keyboard.MathKeyPressed += Keyboard_MathKeyPressed;
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground99");
            fScreen.FadeEvent += FScreen_FadeEvent;

            // The first question is asked directly, without a fade.
            DoAsk();

            canType = true;
        }

        private void FScreen_FadeEvent(FadeScreen target, FadeState state)
        {
            if (state == FadeState.INVISIBLE)
            {
                canType = true;
            }

            // The level changes here, while the screen is covered and before DoAsk replaces the
            // shapes.
            if (state == FadeState.VISIBLE)
            {
                if (currentAsked >= askPerLevel)
                {
                    currentAsked = 0;
                    levelIndex++;
                    levelRandom = null;
                }
                currentAsked++;
                DoAsk();
            }
        }

        private void Keyboard_MathKeyPressed(MathKeyType keyType, int keyValue, GameObject key)
        {
            if (canType)
            {
                // Only number keys are checked; other keys are ignored.
                if (keyType == MathKeyType.NUMBER)
                {
                    // code for number keys
                    if (MatchCount(keyValue))
                    {
                        // Character children: 0 is set by DoAsk, 1 on a right answer and 2 on a
                        // wrong one.
                        character.setCurrentChildIndex(1);
                        // Typing stays blocked until the fade clears, so a second press cannot
                        // score the same question twice.
                        canType = false;
                        Debug.Log("GOOD");
                        goodFXSoundClip.Play();
                        Instantiate(starsFX, Vector3.zero, transform.rotation).ParticleSystemDone += WaterlilyShapeGame_ParticleSystemDone;
                        RegisterAnswer(true, keyValue);
                        // The right shape is replaced by a copy of the left one at rightPosition,
                        // so both sides show the same shapes until the next question.
                        Destroy(_rightShape.gameObject);
                        _rightShape = Instantiate(_leftShape, rightPosition.position, transform.rotation);
                    }
                    else {
                        // A wrong number is registered and sounded only when IsUniqueBadAnswer
                        // accepts it.
                        if (IsUniqueBadAnswer(keyValue))
                        {
                            RegisterAnswer(false, keyValue);
                            Debug.Log("BAD!");
                            badFXSoundClip.Play();
                            character.setCurrentChildIndex(2);
                        }
                    }
                }
            }
        }

        private void WaterlilyShapeGame_ParticleSystemDone(ParticleSystemEvent target)
        {
            // The next question is not asked here; the fade's VISIBLE event does that.
            if (asked >= toAsk)
            {
                // code to end game
                Debug.Log("GAME DONE!");

                die();

                return;
            }

            fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
        }

        /// <summary>
        /// The key is correct when the left active shape count minus the right one equals it. For
        /// example, counts of 7 and 4 accept 3.
        /// </summary>
        public bool MatchCount(int clickedKey)
        {
            int countLeft = GetShapes(_leftShape).Count;
            int countRight = GetShapes(_rightShape).Count;

            return countLeft - countRight == clickedKey;
        }

        /// <summary>
        /// Counts only the grandchildren of the prefab root, and only those whose own activeSelf is
        /// true. Direct children and deeper objects are not counted.
        /// </summary>
        private List<GameObject> GetShapes(GameObject shape)
        {
            List<GameObject> objectList = new List<GameObject>();

            for (int i = 0; i < shape.transform.childCount; i++)
            {
                for (int j = 0; j < shape.transform.GetChild(i).transform.childCount; j++)
                {
                    GameObject obj = shape.transform.GetChild(i).transform.GetChild(j).gameObject;
                    if (obj.activeSelf) objectList.Add(obj);
                }
            }

            return objectList;
        }

        /// <summary>
        /// Destroys the previous pair and instantiates a new levelPrefab and answerPrefab from one
        /// random entry. It then counts the question in asked and registers it. The computed answer
        /// is only logged.
        /// </summary>
        private void DoAsk()
        {
            character.setCurrentChildIndex(0);

            if (levelRandom == null)
            {
                levelRandom = new Randomizer(arr[levelIndex].elements);
            }

            if (_leftShape != null)
            {
                Destroy(_leftShape.gameObject);
            }

            if (_rightShape != null)
            {
                Destroy(_rightShape.gameObject);
            }

            int index = levelRandom.getRandom();

            // Both prefabs come from the same entry, so the pair always belongs together.
            _rightShape = Instantiate(arr[levelIndex].elements[index].answerPrefab);
            _leftShape = Instantiate(arr[levelIndex].elements[index].levelPrefab);

            _rightShape.transform.position = rightPosition.position;
            _leftShape.transform.position = leftPosition.position;

            asked++;

            RegisterQuestion(false);

            int answer = GetShapes(_leftShape).Count - GetShapes(_rightShape).Count;

            Debug.Log(String.Format("Left shape count: {0}\nRight shape count: {1}\n", GetShapes(_leftShape).Count, GetShapes(_rightShape).Count));
            Debug.Log(String.Format("Answer: {0}", answer));
        }
    }
}
