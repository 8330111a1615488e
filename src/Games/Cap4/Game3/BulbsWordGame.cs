/*
 * Spells a word as a row of bulbs, one letter each, and hides every î and â behind a broken bulb.
 * The player must pick the missing letters from questionBulbs in order. CreateBulbSequence builds
 * each word, slides it in, and resets foundIndex and brokenBulbIndex. OnQuestionBulbClick checks a
 * pick against missingLetters[foundIndex], and DisplayBulbAndLetter lights that bulb and spawns
 * stars. When the stars finish, BulbsWordGame_ParticleSystemDone either waits for the next letter
 * or counts the word, slides the row out and builds the next word, switching from level1Words to
 * level2Words once level 1 is done.
 */
using DG.Tweening;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Games.Cap4.Game3
{
    /// <summary>
    /// Description: Supplementing the letters.
    /// Objectives: Comparisons of phonological constructions exploiting orthographic similarities:
    ///             words with â/î
    /// </summary>
    public class BulbsWordGame : Clasa2MainGameScript<GameObject>
    {
        [Header("Sounds")]
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        [Header("Prefabs")]
        public ParticleSystemCleaner starsFX;
        public GameObject bulbPrefab;

        [Header("Vars")]
        public float POS_Y;
        public float CENTER_X;
        /// <summary>
        /// Answer bulbs; each needs a bulb-state ObjectSequence as child 0 and a letter
        /// ObjectSequence as child 1.
        /// </summary>
        public GameObject[] questionBulbs;
        public int X_MIN;
        public int X_MAX;
        public float minDistance;

        /// <summary>
        /// Number of words counted toward level 1 before the switch to level2Words.
        /// </summary>
        public int toAsk_level1;
        /// <summary>
        /// The game ends once asked_leve2 reaches this count, so a value of 0 ends it after the
        /// first word.
        /// </summary>
        public int toAsk_level2;
        [ReadOnly]
        public int asked_level1;
        [ReadOnly]
        public int asked_leve2;

        [ReadOnly]
        private readonly string[] level1Words = { "împărat", "pâine", "sămânță", "învățător", "câine", "vânătă", "înotător", "hotărî", "întuneric",
            "cârlig", "întoarce", "scânteie", "hotărât", "înainte", "gâscan", "reîncepe", "neîntrebat", "reîntors", "neînvățat", "amândoi",
            "câteva", "încurcat", "înfometat", "zâmbăreț", "îmbujorat", "reîncearcă", "neîncetat" };

        [ReadOnly]
        private readonly string[] level2Words = { "întâmplare", "întâlnire", "îndemânatic", "fântână", "smântână", "vârî", "mârâie", "pârâiaș",
            "încântat", "vâjâit", "îngânare", "bâzâit", "încâlcit", "îngândurat", "întâia", "mângâiere", "scârțâit", "învârtit", "întârziere", "încăpățânat" };

        /// <summary>
        /// 0 draws from level1Words and 1 from level2Words; the counters, not this index, decide
        /// when the game ends, so starting at 1 still fills asked_level1 first.
        /// </summary>
        [RangeAttribute(0, 1)]
        public int leveIndex;

        [ReadOnly]
        public string currentWord = "";
        /// <summary>
        /// Hidden letter objects of the current word, in word order; missingLetters and brokenBulbs
        /// share indices.
        /// </summary>
        private List<GameObject> missingLetters;
        private List<ObjectSequence> brokenBulbs;
        private bool level1Done = false;

        /// <summary>
        /// Names of the letter children that are hidden and must be found.
        /// </summary>
        private readonly string[] askedLetters = { "î", "â" };
        /// <summary>
        /// Index into missingLetters of the letter to find next.
        /// </summary>
        private int foundIndex = 0;
        private Randomizer otherBulbRandom, wordRandom;
        /// <summary>
        /// True while the row slides in and after a word is finished; clicks are ignored while it
        /// is set.
        /// </summary>
        private bool matchDone = false;
        /// <summary>
        /// Root of the current word's bulbs; it is moved as a whole and destroyed after sliding
        /// out.
        /// </summary>
        private GameObject parent;

        private SoundClip goodFXSoundClip, badFXSoundClip;

        private bool canClick = false;

        /// <summary>
        /// Which broken bulb Update keeps animating; it only advances when leveIndex is above 0.
        /// </summary>
        private int brokenBulbIndex = 0;

        /// <summary>
        /// An invalid range only logs errors; play continues with the given values.
        /// </summary>
        public void Awake()
        {
            // Validations
            if (X_MIN >= X_MAX)
            {
                Debug.LogError("X_MIN it can't be bigger X_MAX");
            }

            if (X_MAX <= X_MIN)
            {
                Debug.LogError("X_MAX it can't be smaller X_MIN");
            }
        }

        public void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            foreach (GameObject questionBulb in questionBulbs)
            {
                questionBulb.AddComponent<MouseEventSystem>().MouseEvent += OnQuestionBulbClick;
            }

            otherBulbRandom = new Randomizer(bulbPrefab.transform.GetChild(0).GetComponent<ObjectSequence>().children);
            // Children 0 and 1 are the plain and broken bulb states, so they are kept out of the
            // decorative draws.
            otherBulbRandom.randomRule.addBlock(0);
            otherBulbRandom.randomRule.addBlock(1);

            CreateRandomizer();
            CreateBulbSequence();
        }

        private void OnQuestionBulbClick(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_UP && !matchDone && canClick)
            {
                // A pick is right when the letter shown by the clicked answer bulb has the same
                // child name as the hidden letter.
                if (target.transform.GetChild(1).GetComponent<ObjectSequence>().CurrentChild.name == missingLetters[foundIndex].name)
                {
                    // Stays false until the stars finish, so only one pick is handled per letter.
                    canClick = false;
                    goodFXSoundClip.Play();

                    // Checked before foundIndex advances, so it tells whether this pick completes
                    // the word.
                    if (MatchDone())
                    {
                        // Stops the broken-bulb animation that Update has been replaying.
                        brokenBulbs[brokenBulbIndex].CurrentChild.GetComponent<DOTweenAnimation>().DOKill();

                        // Doing cool bulbs sequence
                        GameObject[] bulbObjects = GameObject.FindGameObjectsWithTag("bulb");

                        // Every object tagged bulb gets a random decorative state, drawn from a
                        // pool that is refilled without children 0 and 1 when it runs out.
                        ObjectSequence[] otherSequences = new ObjectSequence[bulbObjects.Length];

                        for (int objCount = 0; objCount < bulbObjects.Length; objCount++)
                        {
                            otherSequences[objCount] = bulbObjects[objCount].GetComponent<ObjectSequence>();
                            if (!otherBulbRandom.randomRule.hasNumbersLeft())
                            {
                                otherBulbRandom.randomRule.Reset();
                                otherBulbRandom.randomRule.addBlock(0);
                                otherBulbRandom.randomRule.addBlock(1);
                            }
                            otherSequences[objCount].setCurrentChildIndex(otherBulbRandom.getRandom());
                        }
                    }

                    if (leveIndex > 0)
                    {
                        // In level 2 the next broken bulb becomes the animated one; in level 1 the
                        // index stays 0.
                        brokenBulbIndex++;
                    }

                    RegisterAnswer(true, target);
                    DisplayBulbAndLetter(target);
                }
                else
                {
                    // If we already have an unique bad answer exit
                    if (!IsUniqueBadAnswer(target))
                    {
                        // Returns when IsUniqueBadAnswer is false, so nothing is registered or
                        // changed for that pick.
                        return;
                    }

                    RegisterAnswer(false, target);
                    // The wrongly picked answer bulb is set to state 0.
                    target.transform.GetChild(0).GetComponent<ObjectSequence>().setCurrentChildIndex(0);
                    badFXSoundClip.Play();
                }
            }
        }

        private void BulbsWordGame_ParticleSystemDone(ParticleSystemEvent target)
        {
            Debug.Log("Load new sequence!");
            // A word with one missing letter is finished by its first pick. Otherwise the word
            // finishes on the pick made when foundIndex is already 1, so at most two letters are
            // asked. For vârî, the first star effect moves foundIndex from 0 to 1 and re-enables
            // clicks, and the second finishes the word.
            if (missingLetters.Count() > 1)
            {
                if (foundIndex >= 1)
                {
                    Debug.Log("Sequence done!");
                    matchDone = true;
                }
                foundIndex++;
            }
            else
            {
                Debug.Log("Sequence done!");
                matchDone = true;
            }

            if (matchDone)
            {
                // Level 1 words are counted until toAsk_level1 is reached; after that, every
                // finished level 2 word adds to the level 2 count.
                if (asked_level1 < toAsk_level1)
                {
                    asked_level1++;
                }

                // Example with toAsk_level1 2 and toAsk_level2 3: the first two words raise
                // asked_level1 to 2 and set level1Done. The word that reaches 2 is still level 1,
                // so asked_leve2 stays 0. The next three words raise asked_leve2 to 3, ending the
                // game after the fifth word.
                if (asked_level1 >= toAsk_level1)
                {
                    level1Done = true;

                    if (leveIndex > 0 && asked_leve2 < toAsk_level2)
                    {
                        asked_leve2++;
                    }
                }

                // Leaves towards x = -20 or x = +20 with equal chance.
                parent.transform.DOMoveX(UnityEngine.Random.value >= 0.5f ? -20 : 20, 1f).SetEase(Ease.InOutExpo).OnComplete(() =>
                {
                    // Destroy is delayed by 0.1 seconds, while CreateBulbSequence below assigns a
                    // new parent right away.
                    Destroy(parent, 0.1f);

                    if (asked_leve2 >= toAsk_level2)
                    {
                        Debug.Log("GAME DONE!");
                        die();
                        return;
                    }

                    CreateBulbSequence();
                });
            }
            else
            {
                // Only the unfinished-word branch re-enables clicks; a finished word keeps them
                // off until CreateBulbSequence.
                canClick = true;
            }
        }

        /// <summary>
        /// Mirrors the finish test in BulbsWordGame_ParticleSystemDone, but on the current
        /// foundIndex, before that handler advances it.
        /// </summary>
        private bool MatchDone()
        {
            if (missingLetters.Count() > 1)
            {
                if (foundIndex >= 1)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }

            return false;
        }

        private void DisplayBulbAndLetter(GameObject target)
        {
            // Display letter
            GameObject letter = missingLetters[foundIndex];
            // The broken bulb at the same index as the letter is lit with a random state other
            // than 0 and 1.
            ObjectSequence bulbSequence = brokenBulbs[foundIndex];

            // New correct bulb anims
            Randomizer randomizer = new Randomizer(bulbSequence.children);
            randomizer.randomRule.addBlock(0);
            randomizer.randomRule.addBlock(1);
            bulbSequence.setCurrentChildIndex(randomizer.getRandom());

            // The letter was made invisible with Color.clear when the word was built.
            letter.GetComponent<SpriteRenderer>().color = Color.white;

            // Display particles
            ParticleSystemCleaner stars = Instantiate(starsFX, target.transform.position, this.transform.rotation);
            // The next step waits for the stars to finish.
            stars.ParticleSystemDone += BulbsWordGame_ParticleSystemDone;
        }

        /// <summary>
        /// Builds a new word pool for the current level; it is rebuilt once, when level 1 is done.
        /// </summary>
        public void CreateRandomizer()
        {
            wordRandom = new Randomizer(leveIndex == 0 ? level1Words : level2Words);
        }

        public void CreateBulbSequence()
        {
            // The switch to level 2 happens when the next word is built, so the word that
            // completed level 1 was still drawn from level1Words.
            if (level1Done == true && leveIndex == 0)
            {
                leveIndex = 1;
                CreateRandomizer();
            }
            // Clicks stay blocked until the slide-in finishes, even though canClick is set at the
            // end.
            matchDone = true;
            missingLetters = new List<GameObject>();
            brokenBulbs = new List<ObjectSequence>();

            // Words are drawn through wordRandom, which CreateRandomizer rebuilds only at the
            // level switch.
            currentWord = leveIndex == 0 ? level1Words[wordRandom.getRandom()] : level2Words[wordRandom.getRandom()];

            char[] letters = currentWord.ToCharArray();

            Transform[] bulbs = new Transform[letters.Length];

            // Create anchor
            parent = new GameObject("Bulbs");

            for (int letterCounter = 0; letterCounter < letters.Length; letterCounter++)
            {
                updateRandomizer();

                GameObject tmpBulb = Instantiate(bulbPrefab);
                // Child 1 shows the letter and child 0 the bulb state, the same layout the click
                // handler reads from questionBulbs.
                ObjectSequence tmpBulbSequence = tmpBulb.transform.GetChild(1).GetComponent<ObjectSequence>();
                ObjectSequence tmpBulbAnimationSequence = tmpBulb.transform.GetChild(0).GetComponent<ObjectSequence>();

                // Finds the letter child whose name equals the character, or -1 when none matches.
                int childIndex = getChildIndexByLetter(letters[letterCounter], tmpBulbSequence.children);
                tmpBulbSequence.setCurrentChildIndex(childIndex);

                // Letters named î or â are hidden: their bulb shows state 1 and the letter is made
                // transparent.
                if (Array.IndexOf(askedLetters, tmpBulbSequence.CurrentChild.name) != -1)
                {
                    // Set bulb
                    tmpBulbAnimationSequence.setCurrentChildIndex(1);

                    // Set letter
                    tmpBulbSequence.CurrentChild.GetComponent<SpriteRenderer>().color = Color.clear;

                    // Add objs
                    missingLetters.Add(tmpBulbSequence.CurrentChild);
                    brokenBulbs.Add(tmpBulbAnimationSequence);
                }
                else
                {
                    tmpBulbAnimationSequence.setCurrentChildIndex(0);
                }

                bulbs[letterCounter] = tmpBulb.transform;

                // Set new pos
                tmpBulb.transform.position = new Vector3(0, POS_Y);
                // The world position is set before parenting, so every bulb starts at x 0 and
                // height POS_Y until AlignBulbs spreads them out.
                tmpBulb.transform.SetParent(parent.transform);
            }

            AlignBulbs(bulbs, X_MIN, X_MAX);

            // The row enters from x -20 or +20 at random and, after 0.35 seconds, slides to 0.
            parent.transform.position = UnityEngine.Random.value >= 0.5f ? new Vector3(-20, 0, 0) : new Vector3(20, 0, 0);
            parent.transform.DOMoveX(0, 1f).SetEase(Ease.OutExpo).SetDelay(0.35f).OnComplete(() =>
            {
                // Enable gameplay
                matchDone = false;
            });

            foundIndex = 0;
            brokenBulbIndex = 0;
            RegisterQuestion();
            canClick = true;
        }

        public void Update()
        {
            // Replays the current broken bulb's animation each frame while clicks are allowed.
            // After a finished level 2 word, brokenBulbIndex can pass the last broken bulb, but
            // canClick stays false until CreateBulbSequence resets the index to 0.
            if (brokenBulbs.Count() > 0 && canClick)
            {
                brokenBulbs[brokenBulbIndex].CurrentChild.GetComponent<DOTweenAnimation>().DOPlay();
            }
        }

        /// <summary>
        /// Refills otherBulbRandom when it has no numbers left, blocking children 0 and 1 again.
        /// </summary>
        private void updateRandomizer()
        {
            if (!otherBulbRandom.randomRule.hasNumbersLeft())
            {
                otherBulbRandom.randomRule.Reset();
                otherBulbRandom.randomRule.addBlock(0);
                otherBulbRandom.randomRule.addBlock(1);
            }
        }

        /// <summary>
        /// Places the first bulb at x_min and the last at x_max, then spaces the rest evenly
        /// between them in word order, keeping y. Example: x_min -6, x_max 6 and five bulbs, with
        /// the middle three at x 0. The far point is the last bulb at 6, step is (-6 - 6) / 4 = -3,
        /// and the middle bulbs land at -3, 0 and 3.
        /// </summary>
        private void AlignBulbs(Transform[] bulbs, float x_min, float x_max)
        {
            Transform pointA = bulbs[0], pointB = bulbs[bulbs.Length - 1];

            pointA.transform.position = new Vector3(x_min, pointA.transform.position.y);
            pointB.transform.position = new Vector3(x_max, pointB.transform.position.y);

            // Distance logic
            Transform farPoint = pointA;
            // farPoint becomes the bulb farthest from the first one, and count ends as the number
            // of bulbs.
            float maxDist = 0;
            int count = 0;

            foreach (Transform bulb in bulbs)
            {
                float dist = Vector3.Distance(pointA.position, bulb.position);
                if (dist > maxDist)
                {
                    farPoint = bulb;
                    maxDist = dist;
                }
                count++;
            }

            var x0 = pointA.position.x;
            var x1 = farPoint.position.x;

            // Step calc
            var step = (x0 - x1) / (count - 1);

            // step is negative when the far point lies right of the first bulb, so subtracting the
            // growing distance moves each middle bulb further right.
            var distance = step;

            // Alignment loop
            foreach (Transform bulb in bulbs)
            {
                Vector3 curPos = bulb.position;
                if (bulb != pointA && bulb != farPoint)
                {
                    curPos.x = x0 - distance;
                    distance += step;
                }
                bulb.position = curPos;
            }
        }

        /// <summary>
        /// Linear search by child name; the first match wins, and -1 means the character has no
        /// matching child.
        /// </summary>
        private int getChildIndexByLetter(char letter, GameObject[] children)
        {
            for (int childCounter = 0; childCounter < children.Length; childCounter++)
            {
                if (children[childCounter].name == letter.ToString())
                {
                    return childCounter;
                }
            }
            return -1;
        }
    }
}
