/*
 * Runs a quiz in which each question shows a sentence of one of two types and two children each
 * hold an answer bubble, and the player clicks the child whose bubble shows the sentence's type.
 * Start registers the sounds, builds every question's order up front in GenerateOrders, hooks the
 * bubble clicks and asks the first question. AskQuestion reads questionOrder and correctKidOrder
 * at index asked and then increments asked, so the click handler and the good animation look one
 * entry back. A correct click locks input, adds a star for the child who was right and asks again
 * after a delay. Once asked reaches toAsk, the end animation walks the child with more stars
 * forward and ends the game.
 */
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Visual;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using EduUtils.Sound;

namespace Games.Cap6.Game5
{
    /// <summary>
    /// Each child's star row fills from index 0 upward, so a row's active count is also the index
    /// of its next star.
    /// </summary>
    public class SaQuizGame : Clasa2MainGameScript<ObjectSequence>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        /// <summary>
        /// GenerateOrders fills this with toAsk entries of 0 or 1. The entry at asked picks the
        /// sentence type, which is also the bubble index the correct child shows.
        /// </summary>
        public List<int> questionOrder = new List<int>();
        /// <summary>
        /// Holds one entry per question, 0 or 1, naming which child's bubble carries the correct
        /// answer. Once GenerateOrders' loop exits, the two children's counts are never equal.
        /// </summary>
        public List<int> correctKidOrder = new List<int>();

        public ObjectSequence sentences;
        public Transform[] children;        
        public ObjectSequence[] answerBubbles;

     
        public ObjectSequence[] boyFaces;
        public Transform[] stars0, stars1;

        public int toAsk = 10;

        public bool canClick;

        [ReadOnly]
        public int asked;

        public ParticleSystemCleaner endGameEffectPrefab; 

        /// <summary>
        /// Holds one randomizer per sentence type, each over that type's sentence children; both
        /// are created in GenerateOrders.
        /// </summary>
        Randomizer[] qRandom = new Randomizer[2];

        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;

        // Use this for initialization
        void Start()
        {
            // The sound manager is reset before this scene's clips are added under "SFX".
            EduUtils.Sound.SoundManager.reset();

            goodFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(badFXClip, "SFX");

            // The orders are built before the first AskQuestion, because it indexes both lists at
            // asked.
            GenerateOrders();

      
            foreach(var answer in answerBubbles)
                answer.gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += doAnswerClick;

            AskQuestion();
        }

        void GenerateOrders()
        {
            qRandom[0] = new Randomizer(sentences.GetSavedComponentAt<ObjectSequence>(0).children);
            qRandom[1] = new Randomizer(sentences.GetSavedComponentAt<ObjectSequence>(1).children);

            int questionsPerType = -1;
            // With an odd toAsk, one extra question of a random type is added first. For example,
            // toAsk 7 gives three of each type plus one, for seven entries.
            if(toAsk % 2 == 0)
            {
                questionsPerType = toAsk / 2;
            }
            else
            {
                questionsPerType = ((toAsk - 1) / 2);
                questionOrder.Add(Random.Range(0f,1f) <= 0.5f ? 0 : 1);
            }


            for(int i = 0; i < questionsPerType; i++)
            {
                questionOrder.Add(0);
                questionOrder.Add(1);
            }

            // Shuffling mixes the two types, so consecutive questions may share a type.
            ArrayUtils.randomizeList(ref questionOrder);


            // Draws the first child's correct-answer count from questionsPerType up to toAsk; the
            // other child gets the rest.
            Randomizer countRandom = new Randomizer(questionsPerType, toAsk);

            int firstKidQ = 0;
            int secondKidQ = 0;

            // Both counts start at 0, so at least one draw happens, and the loop repeats until
            // first minus second is nonzero and at most 3. With toAsk 10 the difference is always
            // even, so only a 6/4 split leaves the loop. With toAsk 9 a 4/5 split also passes,
            // because negative differences are accepted.
            while (firstKidQ - secondKidQ > 3 || firstKidQ - secondKidQ == 0)
            {
                firstKidQ = countRandom.getRandom();
                secondKidQ = toAsk - firstKidQ;
            }

            int[] correctCounts = new int[2]
            {
                firstKidQ,
                secondKidQ
            };

            // Shuffling the pair decides at random which child gets the larger share.
            ArrayUtils.randomize(ref correctCounts);

            Debug.Log(ArrayUtils.ArrayToString(correctCounts));

            // correctKidOrder ends up with toAsk entries, since the two counts sum to toAsk.
            for (int i = 0; i < correctCounts[0]; i++)
            {
                correctKidOrder.Add(0);
            }

            for (int i = 0; i < correctCounts[1]; i++)
            {
                correctKidOrder.Add(1);
            }

            ArrayUtils.randomizeList(ref correctKidOrder);

        }

        /// <summary>
        /// Runs at start and after each correct answer. The end check comes first, so neither list
        /// is read past its last entry.
        /// </summary>
        void AskQuestion()
        {
            if(asked >= toAsk)
            {
                StartCoroutine(doEndAnim());
                return;
            }

            // Both faces return to index 0 after the previous answer's reactions.
            boyFaces[0].setCurrentChildIndex(0);
            boyFaces[1].setCurrentChildIndex(0);

            int currentQuestionIndex = questionOrder[asked];
      
            int currentWrongIndex = (currentQuestionIndex == 0) ? 1 : 0;


            sentences.setCurrentChildIndex((uint)currentQuestionIndex);

            // The visible sentence is a random child of the chosen type's sequence.
            sentences.GetCurrentSavedComponent<ObjectSequence>().setCurrentChildIndex(qRandom[questionOrder[asked]].getRandom());

            // The correct child's bubble shows the question type and the other bubble shows the
            // other type. For example, type 1 with correctKidOrder 0 puts 1 on bubble 0 and 0 on
            // bubble 1.
            answerBubbles[0].setCurrentChildIndex(correctKidOrder[asked] == 0 ? (uint)currentQuestionIndex : (uint)currentWrongIndex);
            answerBubbles[1].setCurrentChildIndex(correctKidOrder[asked] == 1 ? (uint)currentQuestionIndex : (uint)currentWrongIndex);


            RegisterQuestion(false);

            // asked is incremented here, so while the player answers it is one past the current
            // question.
            asked++;

            canClick = true;

            Debug.Log("Asking for: " + (currentQuestionIndex == 0 ? "s-a" : "sa"));
        }


        /// <summary>
        /// Hides the question, then moves the child with more stars to x 0; on a tie, child 1
        /// moves.
        /// </summary>
        IEnumerator doEndAnim() 
        {
            sentences.gameObject.SetActive(false);
            foreach (var v in answerBubbles)
                v.gameObject.SetActive(false);

            int walkIndex;

            if(getStarCount(stars0) > getStarCount(stars1))
            {
                walkIndex = 0;
            }
            else
            {
                walkIndex = 1;
            }

            children[walkIndex].DOMoveX(0, 0.7f);

            yield return new WaitForSeconds(0.7f);
            // The end effect spawns at the world origin once the 0.7 s walk is over.
            Instantiate(endGameEffectPrefab, Vector3.zero, Quaternion.identity);

            yield return new WaitForSeconds(1.2f);

            Debug.Log("end game!");
            die();
        }

        /// <summary>
        /// A click is right when the bubble's shown index equals the sentence type set in
        /// AskQuestion.
        /// </summary>
        void doAnswerClick(ObjectSequence target, MouseEventType type)
        {
            if(type == MouseEventType.MOUSE_DOWN && canClick)
            {
                if(target.CurrentChildIndex == sentences.CurrentChildIndex)
                {
                    goodFXSoundClip.Play();
                    Debug.Log("Good click!");
                    // Input stays locked until the next AskQuestion. Wrong clicks leave it open,
                    // so the player can try again.
                    canClick = false;

                    // asked - 1 is the current question, because AskQuestion already incremented
                    // asked.
                    StartCoroutine(DoGoodAnim(correctKidOrder[asked - 1]));

                    RegisterAnswer(true, target);
                }
                else
                {
                    // The sound and RegisterAnswer(false) happen only when IsUniqueBadAnswer
                    // accepts the clicked bubble.
                    if (IsUniqueBadAnswer(target))
                    {
                        RegisterAnswer(false, target);
                        Debug.Log("Bad click!");
                        badFXSoundClip.Play();
                    }
                        

                }
            }
        }

        /// <summary>
        /// Shows the answer inside the sentence, sets the winner's face to 1 and the other face to
        /// 2, pops in the winner's next star, and asks the next question after 2.2 s.
        /// </summary>
        IEnumerator DoGoodAnim(int kidIndex)
        {
            // The first child of the sentence's current entry holds a sequence, which switches to
            // the index the correct bubble shows.
            sentences.GetCurrentSavedComponent<ObjectSequence>().CurrentChild.transform.GetChild(0).gameObject.GetComponent<ObjectSequence>()
                .setCurrentChildIndex(answerBubbles[kidIndex].CurrentChildIndex);

            var starsArray = kidIndex == 0 ? stars0 : stars1;

            boyFaces[(kidIndex == 0) ? 0 : 1].setCurrentChildIndex(1);
            boyFaces[(kidIndex == 0) ? 1 : 0].setCurrentChildIndex(2);

            int starCount = getStarCount(starsArray);

            // The active count is used as the next star's index; for example, with two stars lit,
            // starsArray[2] is revealed. Each row therefore needs more stars than that child's
            // correct answers.
            Transform star = starsArray[starCount];

            // Scale starts at zero so the 0.4 s tween grows the star to full size while it spins.
            star.localScale = Vector3.zero;

            star.gameObject.SetActive(true);

            star.DOScale(Vector3.one, 0.4f).SetEase(Ease.Linear);
            star.DOPunchRotation(new Vector3(0, 0, 180), 0.4f, 10).SetEase(Ease.Linear);

            yield return new WaitForSeconds(2.2f);

            AskQuestion();
        }

        /// <summary>
        /// Counts stars by activeSelf, so a star counts once it is activated even if a parent is
        /// inactive.
        /// </summary>
        int getStarCount(Transform[] starsArray)
        {
            int count = 0;
            foreach (var star in starsArray)
                if (star.gameObject.activeSelf)
                    count++;

            return count;


        }

    }
}
