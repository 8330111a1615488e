/*
 * Runs a grid placement game. A bubble shows a shape with a letter and number that name a grid
 * cell, and the player selects a matching shape from the level, then clicks that cell. Start names
 * each cell, builds randomizers for the bubble, letter and number, and hooks mouse events before
 * loading the first level. A right cell together with a shape whose shown child matches the bubble
 * moves the shape into the cell. After the stars effect the game asks again or, once the level
 * object is empty, fades to the next level.
 */
using System.Collections.Generic;
using UnityEngine;
using EduUtils;
using EduUtils.GameUtil;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using EduUtils.Events;
using EduUtils.Sound;
using DG.Tweening;

namespace Games.Cap9.Game3
{
    public class AladinShapeGame : Clasa2MainGameScript<string>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public ParticleSystemEvent starsFX;

        public AladinLevel[] levels;

        public ObjectSequence aladin;
        public ObjectSequence[] shapes;
        public AladinBubble bubbleSequence;
        public GridRep _grid;

        /// <summary>
        /// Picks the bubble, which fixes the shape asked for; LoadLevelData rebuilds it for each
        /// level.
        /// </summary>
        private Randomizer questionRandom;
        private Randomizer letterRandom;
        private Randomizer numberRandom;
        private int letterIndex;
        private int numberIndex;
        /// <summary>
        /// Column letters for cell names. Rows hold at most five cells, since column k reads
        /// letters[k].
        /// </summary>
        string[] letters = new string[] { "A", "B", "C", "D", "E" };
        /// <summary>
        /// Name of the cell asked for. OnGridCellClick compares clicked cell names with it exactly,
        /// so the letter and number child names together must match the cell names built in Start.
        /// </summary>
        private string question = "";
        /// <summary>
        /// The selected shape child, which carries the click handler and border. shapeSequence
        /// below holds its ObjectSequence, and both are null while nothing is selected.
        /// </summary>
        private GameObject clickedShape;
        private ObjectSequence shapeSequence;

        private int currentLevelIndex = 0;

        private FadeScreen fScreen;

        /// <summary>
        /// False from a correct placement until the next question is ready; it blocks clicks and
        /// hover overlays.
        /// </summary>
        private bool canClick = true;

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;

        public void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip);
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip);


            #region Create needed randomizers, one for the bubble and one for the number and one for the letter

            questionRandom = new Randomizer(bubbleSequence.children);

            // One bubble has 2 ObjectSequences, one for the letter and one for the number 
            GameObject[] letterPool = bubbleSequence.children[0].GetComponentsInChildren<ObjectSequence>()[0].children;
            GameObject[] numberPool = bubbleSequence.children[0].GetComponentsInChildren<ObjectSequence>()[1].children;

            // Letter and number indices are drawn from the first bubble's pools but applied to
            // whichever bubble is shown, so all bubbles need the same layout.
            letterRandom = new Randomizer(letterPool);
            numberRandom = new Randomizer(numberPool);

            #endregion

            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            fScreen.FadeEvent += FScreen_FadeEvent;
            // Initialize the the MouseEvents on the grid

            int j = 5;
            for (int i = 0; i < _grid.Length; i++)
            {
                for (int k = 0; k < _grid[i].elements.Length; k++)
                {
                    _grid[i].elements[k].AddComponent<MouseEventSystem>().MouseEvent += OnGridCellClick;

                    // Cells are named _Letter_Row, with the row number counting down from 5. For
                    // example, _grid[0].elements[2] becomes _C_5 and _grid[1].elements[0] becomes
                    // _A_4.
                    _grid[i].elements[k].name = "_" + letters[k] + "_" + j;
                }
                j--;
            }

            // Capture all mouse events

            MouseEventProccessor.Instance.captureMouseMouveEvents = true;
            // LoadLevelData rebuilds questionRandom, which DoAsk then draws from, so this order is
            // required.
            LoadLevelData();

            DoAsk();
        }

        private void FScreen_FadeEvent(FadeScreen target, FadeState state)
        {
            // Runs while the screen is covered. Overlays are hidden and any cell child named shape
            // is destroyed before the next level is loaded and asked.
            if (state == FadeState.VISIBLE)
            {
                for (int i = 0; i < _grid.Length; i++)
                {
                    for (int j = 0; j < _grid[i].elements.Length; j++)
                    {
                        ShowOverlay(false, _grid[i].elements[j]);
                        if (_grid[i].elements[j].transform.Find("shape") != null)
                            Destroy(_grid[i].elements[j].transform.Find("shape").gameObject);
                    }
                }

                LoadLevelData();

                DoAsk();

            }

            if (state == FadeState.INVISIBLE)
            {
                // Clicks resume only after the fade clears.
                canClick = true;
            }
        }

        private void OnGridCellClick(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.CLICK)
            {
                if (canClick)
                {
                    // if the clicked cell matches the question
                    if (question.Equals(target.name))
                    {
                        // Clicking the right cell without a selected shape does nothing.
                        if (shapeSequence != null)
                        {
                            // The selected shape must show the same child index as the bubble, so
                            // shape children and bubble children share one order.
                            if (shapeSequence.CurrentChildIndex == bubbleSequence.CurrentChildIndex)
                            {
                                aladin.setCurrentChildIndex(1);
                                canClick = false;
                                Debug.Log("Good!");
                                goodFXSoundClip.Play();
                                // Filled cells are remembered, and DoAsk will not ask for them
                                // again.
                                usedCells.Add(question);
                                // Moving the shape into the cell makes the ENTER check below skip
                                // overlays on this cell. It can also empty the level object that
                                // AladinShapeGame_ParticleSystemDone checks.
                                shapeSequence.transform.SetParent(target.transform);
                                shapeSequence.transform.DOScale(0.5f, 0.5f);
                                // The border is hidden and the click handler removed before the
                                // selection is cleared, because both read clickedShape. After this
                                // the placed shape can no longer be picked.
                                ShowBorder(false);

                                clickedShape.GetComponent<MouseEventSystem>().MouseEvent -= OnShapeClick;

                                // The stars effect starts only after the move tween ends, and its
                                // completion decides the next step.
                                shapeSequence.transform.DOLocalMove(Vector3.zero, 0.5f).OnComplete(() =>
                                {
                                    Instantiate(starsFX, target.transform.position, transform.rotation).ParticleSystemDone += AladinShapeGame_ParticleSystemDone;
                                });
                                clickedShape = null;
                                shapeSequence = null;

                                RegisterAnswer(true, target.name);

                            }
                            else
                            {
                                if (IsUniqueBadAnswer(target.name))
                                {
                                    aladin.setCurrentChildIndex(2);
                                    RegisterAnswer(false, target.name);
                                    Debug.Log("Bad!");
                                    badFXSoundClip.Play();
                                }

                            }
                        }
                    }
                    else
                    {
                        // A wrong cell always sets the character's child 2. It is registered and
                        // sounded only when IsUniqueBadAnswer accepts the cell name.
                        aladin.setCurrentChildIndex(2);
                        if (IsUniqueBadAnswer(target.name))
                        {
                            RegisterAnswer(false, target.name);
                            Debug.Log("Bad!");
                            badFXSoundClip.Play();
                        }
                    }
                }
            }

            if (type == MouseEventType.ENTER)
            {
                if (canClick)
                {
                    // No hover overlay is shown on a cell that already holds a placed shape.
                    if (target.GetComponentInChildren<ObjectSequence>() == null)
                    {
                        ShowOverlay(true, target);
                    }
                }
            }

            if (type == MouseEventType.EXIT)
            {
                if (canClick)
                {
                    ShowOverlay(false, target);
                }
            }
        }

        /// <summary>
        /// Each cell's second child is its hover overlay.
        /// </summary>
        void ShowOverlay(bool show, GameObject target)
        {
            target.transform.GetChild(1).gameObject.SetActive(show);
        }

        private void AladinShapeGame_ParticleSystemDone(ParticleSystemEvent target)
        {
            // The level is done when its object has no children left. Otherwise the next question
            // follows at once, with no fade.
            if (levels[currentLevelIndex].transform.childCount == 0)
            {
                currentLevelIndex++;
                // Past the last level the game ends instead of fading.
                if (currentLevelIndex >= levels.Length)
                {
                    Debug.Log("END GAME!");

                    die();

                    return;
                }
                else {
                    // The level data is reloaded in FScreen_FadeEvent once the screen is covered.
                    fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
                }
            }
            else {
                DoAsk();

                canClick = true;
            }
        }

        /// <summary>
        /// Clicking the selected shape again deselects it, and clicking another shape moves the
        /// border to it. Each selection keeps the clicked child and its parent ObjectSequence.
        /// </summary>
        private void OnShapeClick(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.CLICK)
            {
                if (canClick)
                {
                    if (clickedShape != null)
                    {
                        if (target != clickedShape)
                        {
                            ShowBorder(false);

                            clickedShape = target;
                            shapeSequence = target.transform.parent.parent.GetComponent<ObjectSequence>();

                            ShowBorder(true);
                        }
                        else
                        {
                            ShowBorder(false);

                            clickedShape = null;
                            shapeSequence = null;

                            return;
                        }
                    }

                    clickedShape = target;
                    shapeSequence = target.transform.parent.GetComponent<ObjectSequence>();

                    ShowBorder(true);
                }
            }
        }

        /// <summary>
        /// Each shape child's first child is its selection border; clickedShape must be non-null
        /// here.
        /// </summary>
        void ShowBorder(bool active)
        {
            clickedShape.transform.GetChild(0).gameObject.SetActive(active);
        }

        /// <summary>
        /// Draws a bubble, a letter and a number, shows them with a fade-in and builds the question
        /// from them. If the drawn cell is already filled, it retries with usedRecursion true,
        /// which keeps the bubble and redraws only the letter and number.
        /// </summary>
        private void DoAsk(bool usedRecursion = false)
        {
            aladin.setCurrentChildIndex(0);

            // Verify if the randomizer has blocks left to be chosen 
            // if not, reinitialize the randomizer
            if (!letterRandom.randomRule.hasNumbersLeft())
            {
                // An exhausted letter or number rule is reset, so draws can repeat across
                // questions.
                letterRandom.randomRule.Reset();
            }
            if (!numberRandom.randomRule.hasNumbersLeft())
            {
                numberRandom.randomRule.Reset();
            }

            if (!usedRecursion)
            {
                // The result is read back below through getLastBlock, so a retry reuses the same
                // bubble.
                questionRandom.getRandom(false);
            }

            letterIndex = letterRandom.getRandom(false);
            numberIndex = numberRandom.getRandom(false);

            // Set the new bubble sequence and randomize the numbers and letters in the bubble
            bubbleSequence.setCurrentChildIndex(questionRandom.randomRule.getLastBlock());
            // The letter and number references are refreshed for the newly shown bubble child.
            bubbleSequence.bubbleLetter = bubbleSequence.CurrentChild.GetComponentsInChildren<ObjectSequence>()[0];
            bubbleSequence.bubbleNumber = bubbleSequence.CurrentChild.GetComponentsInChildren<ObjectSequence>()[1];

            bubbleSequence.bubbleLetter.setCurrentChildIndex(letterIndex);
            bubbleSequence.bubbleNumber.setCurrentChildIndex(numberIndex);

            foreach (SpriteRenderer r in bubbleSequence.CurrentChild.GetComponentsInChildren<SpriteRenderer>())
            {
                // Each sprite of the new bubble fades in from transparent over half a second.
                r.DOFade(1, .5f).From(0).SetDelay(0.05f);
            }
            // Create the question based on the letter and number in the bubble
            question = bubbleSequence.bubbleLetter.CurrentChild.name + bubbleSequence.bubbleNumber.CurrentChild.name;

            // If the question is already used, find a new bubble sequence
            if (usedCells.Contains(question))
            {
                // Only the final, unused draw reaches RegisterQuestion, because the retry returns
                // straight after.
                DoAsk(true);
                return;
            }

            Debug.Log("Asking for: " + question);
            RegisterQuestion(false);
        }

        /// <summary>
        /// Activates the current level and rebuilds the bubble randomizer. It passes to addBlock
        /// the index of each definition whose accepted flag is false, so the definitions must
        /// follow the bubble children's order. Each level shape then has its border hidden and
        /// OnShapeClick attached to its shown child.
        /// </summary>
        private void LoadLevelData()
        {
            levels[currentLevelIndex].gameObject.SetActive(true);

            questionRandom = new Randomizer(bubbleSequence.children);

            AladinLevel level = levels[currentLevelIndex];

            for (int i = 0; i < level.levelShapeDefinitions.Count; i++)
            {
                if (!level.levelShapeDefinitions[i].accepted)
                {
                    questionRandom.randomRule.addBlock(i);
                }
            }

            shapes = levels[currentLevelIndex].shapes;

            foreach (var s in this.shapes)
            {

                s.CurrentChild.transform.GetChild(0).gameObject.SetActive(false);
                s.CurrentChild.GetOrAddComponent <MouseEventSystem>().MouseEvent += OnShapeClick;

            }
        }

        /// <summary>
        /// Names of cells already filled, kept across levels and never cleared.
        /// </summary>
        private List<string> usedCells = new List<string>();
    }
}
