/*
 * Runs rounds of a place-value abacus. Each round flickers random digits on a display, then
 * settles on a target number, and the player builds that number by stacking balls in columns using
 * per-column add and remove buttons. Column i uses increaseButtons[i], decreaseButtons[i],
 * spawnLocations[i], ballPrefabs[i] and ballLists[i], so these arrays must line up index for
 * index. canClick blocks all input until the reveal coroutine finishes, and animBusy lets only one
 * add or remove start at a time. On check, the ball counts are read as decimal digits with the
 * first column leftmost; a correct answer fades every ball out, resets the counts and starts the
 * next round.
 */
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.GameUtil.RandomizerRules;
using EduUtils.Sound;
using EduUtils.Visual;

using UnityEngine;

namespace Games.Cap1.Game1
{
    public class AbacusGame : Clasa2MainGameScript<int>
    {
        public AudioClip clickFXClip;
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public ObjectSequenceNumberDisplay numberDisplay;

        public GameObject checkButton;

        public GameObject[] increaseButtons;
        public GameObject[] decreaseButtons;

        public Transform[] spawnLocations;

        /// <summary>
        /// Y of the bottom ball in every column; each further ball sits one ballRadius higher.
        /// </summary>
        public float targetY;

        public float ballRadius = 0.48f;

        public int minNumber = 0;
        public int maxNumber = 9;

        /// <summary>
        /// The reveal shows animItterations random digits, each held itterationLength seconds, so
        /// the defaults flicker 50 times at 0.01 s each before the real number appears.
        /// </summary>
        public int animItterations = 50;
        public float itterationLength = 0.01f;

        public GameObject[] ballPrefabs;

        [ReadOnly]
        public int asked = 0;
        /// <summary>
        /// Balls per column; after each add or remove handler this equals ballLists[i].Count,
        /// because both change in the same click.
        /// </summary>
        [ReadOnly]
        public int[] currentCounts;
        public int toAsk = 8;

        /// <summary>
        /// One list per column, created in Start for each increase button, holding the balls from
        /// bottom to top; RemoveBall takes the last entry.
        /// </summary>
        private List<List<GameObject>> ballLists = new List<List<GameObject>>();

        private Randomizer numberRandom;
        private Randomizer animRandom;

        private int currentNumber = 0;

        private bool canClick = false;

        /// <summary>
        /// Set when an add or remove starts and cleared 0.1 s later, so stacking clicks cannot
        /// start on top of each other.
        /// </summary>
        private bool animBusy = false;

        private TimeCalculator ballSpeedCalculator;

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;
        private SoundClip clickFXSoundClip;

        void Start()
        {
            SoundManager.reset();

            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
            clickFXSoundClip = SoundManager.getInstance().addSound(clickFXClip, "SFX");

            numberRandom = new Randomizer(minNumber, maxNumber);
            animRandom = Randomizer.CreateRandomizer<SemiRandom>(minNumber, maxNumber);

            foreach (GameObject go in increaseButtons)
            {
                ballLists.Add(new List<GameObject>());
                go.GetOrAddComponent<MouseEventSystem>().MouseEvent += doIncreaseClick;
            }

            foreach (GameObject go in decreaseButtons)
            {
                go.GetOrAddComponent<MouseEventSystem>().MouseEvent += doDecreaseClick;
            }


            // AskQuestion runs before currentCounts and ballSpeedCalculator are set. This works
            // because canClick stays false until the reveal coroutine ends, which is at least one
            // yield later when animItterations is above zero.
            AskQuestion();

            currentCounts = new int[increaseButtons.Length];

            ballSpeedCalculator = new TimeCalculator(8f, .7f);
            checkButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += doCheckClick;
        }

        private void doCheckClick(GameObject target, MouseEventType type)
        {
            if (type != MouseEventType.MOUSE_DOWN) return;

            if (!canClick) return;

            string answerAsString = "";

            // Counts are joined in column order: counts {3, 5} give "35" and the answer 35. An
            // empty column adds a 0 digit, so {0, 7} gives "07", which parses as 7.
            for (int i = 0; i < ballLists.Count; i++)
            {
                answerAsString += ballLists[i].Count;
            }

            int userAnswer = 0;

            // With no columns the string is empty and parsing fails; the click is then only logged
            // and ignored.
            try
            {
                userAnswer = int.Parse(answerAsString);
            }
            catch (System.Exception)
            {
                Debug.LogError("Couldnt parse user input!");
                return;
            }

            // The answer is compared with the number on the display, which the reveal sets to
            // currentNumber at its end. Clearing canClick freezes input until RemoveAllBalls
            // starts the next round.
            if (userAnswer == numberDisplay.currentNumber)
            {
                canClick = false;
                Debug.Log("correct");
                goodFXSoundClip.Play();
                RegisterAnswer(true, userAnswer);
                StartCoroutine(RemoveAllBalls());
            }
            else if (IsUniqueBadAnswer(userAnswer))
            {
                // A wrong answer is registered and sounded only when IsUniqueBadAnswer accepts it;
                // otherwise the click has no effect.
                RegisterAnswer(false, userAnswer);
                Debug.Log("bad answer");
                badFXSoundClip.Play();
            }
        }

        private void doDecreaseClick(GameObject target, MouseEventType type)
        {
            if (type != MouseEventType.MOUSE_DOWN) return;

            if (!(canClick && !animBusy)) return;
            // The button's position in decreaseButtons is used as the column index.
            int clickIndex = System.Array.IndexOf(decreaseButtons, target);

            // The count is lowered before RemoveBall starts, so it never drops below zero.
            if (currentCounts[clickIndex] - 1 >= 0)
            {
                animBusy = true;
                currentCounts[clickIndex]--;
                StartCoroutine(RemoveBall(clickIndex));
            }
        }

        private void doIncreaseClick(GameObject target, MouseEventType type)
        {
            if (type != MouseEventType.MOUSE_DOWN) return;

            if (!(canClick && !animBusy)) return;

            int clickIndex = System.Array.IndexOf(increaseButtons, target);

            // A column holds at most 9 balls, which is one decimal digit.
            if (currentCounts[clickIndex] + 1 <= 9)
            {
                animBusy = true;

                // AddBall runs up to its first yield inside StartCoroutine, so it reads
                // currentCounts before the increment below. The first ball lands at targetY and
                // the second at targetY + 0.48 with the default radius; swapping these two lines
                // would lift every ball by one radius.
                StartCoroutine(AddBall(clickIndex));
                currentCounts[clickIndex]++;
            }
        }

        IEnumerator AddBall(int index)
        {
            GameObject ball = Instantiate(ballPrefabs[index], spawnLocations[index].position, Quaternion.identity);

            ballLists[index].Add(ball);

            Vector3 targetPos = ball.transform.position;

            targetPos.y = targetY + (ballRadius * currentCounts[index]);

            float duration = ballSpeedCalculator.calcTime(ball.transform.position, targetPos);

            ball.transform.DOMove(targetPos, duration)
                .SetEase(Ease.Linear);

            // Input unlocks after 0.1 s, not when the tween ends, so the next ball can start while
            // this one is still moving.
            yield return new WaitForSeconds(.1f);

            animBusy = false;
        }

        IEnumerator RemoveAllBalls()
        {
            Color fullClear = Color.white;
            fullClear.a = 0;

            List<SpriteRenderer> renderers = new List<SpriteRenderer>();

            for (int j = 0; j < ballLists.Count; j++)
            {
                if (ballLists[j].Count > 0)
                {
                    for (int i = 0; i < ballLists[j].Count; i++)
                    {
                        renderers.Add(ballLists[j][i].GetComponent<SpriteRenderer>());
                    }
                }
            }

            for (int i = 0; i < renderers.Count; i++)
            {
                // Fades to transparent white over 0.5 s, which matches the wait below before the
                // balls are destroyed.
                renderers[i].DOColor(fullClear, .5f);
            }

            yield return new WaitForSeconds(.5f);

            for (int j = 0; j < ballLists.Count; j++)
            {
                for (int i = 0; i < ballLists[j].Count; i++)
                {
                    Destroy(ballLists[j][i]);
                }
                ballLists[j].Clear();
            }

            currentCounts = new int[increaseButtons.Length];

            AskQuestion();
        }

        IEnumerator RemoveBall(int index)
        {
            // Takes the top ball and drops it from the list at once, so a check during its return
            // flight no longer counts it.
            GameObject ball = ballLists[index][ballLists[index].Count - 1];

            ballLists[index].Remove(ball);

            Vector3 targetPos = spawnLocations[index].position;

            float duration = ballSpeedCalculator.calcTime(ball.transform.position, targetPos);

            ball.transform.DOMove(targetPos, duration)
                .SetEase(Ease.Linear);

            yield return new WaitForSeconds(.1f);

            animBusy = false;

            // The ball is destroyed only after its flight back to the spawn point has had time to
            // finish.
            yield return new WaitForSeconds(duration);

            Destroy(ball);
        }

        private void AskQuestion()
        {
            // asked is raised at the end of each reveal, so the game ends when a round is
            // requested after toAsk reveals.
            if (asked >= toAsk)
            {
                Debug.Log("End game");
                die();
                return;
            }

            RegisterQuestion();

            StartCoroutine(doNumberRandom());
        }

        IEnumerator doNumberRandom()
        {
            for (int i = 0; i < animItterations; i++)
            {
                numberDisplay.setNumber(animRandom.getRandom());
                clickFXSoundClip.Play();
                yield return new WaitForSeconds(itterationLength);
            }

            SoundManager.getInstance().CleanUp();

            // Numbers that contain a 0 digit are drawn again until none is left, so every column
            // needs at least one ball: 0 and 10 are rejected, while 7 and 12 are kept.
            currentNumber = numberRandom.getRandom();

            string numAsString = currentNumber.ToString();

            bool isGoodNumber = false;

            while (!isGoodNumber)
            {
                isGoodNumber = true;

                foreach (char c in numAsString)
                {
                    if (c == '0')
                    {
                        isGoodNumber = false;
                    }
                }

                if (!isGoodNumber)
                {
                    currentNumber = numberRandom.getRandom();
                    numAsString = currentNumber.ToString();
                }
            }

            numberDisplay.setNumber(currentNumber);

            canClick = true;

            asked++;
            Debug.Log("Q anim done");
        }
    }
}
