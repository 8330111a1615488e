/*
 * Runs a fill-in-the-gap game: a random word picture is shown with one piece hidden, and the
 * player throws the snowball whose current child is named after that piece. Each word child's name
 * has two parts joined by an underscore. The first part is the answer and the name of the hidden
 * child, and the second selects the completed-word sprite. AskQuestion resets the snowballs and
 * picks the word, and DoSnowballClick starts either doGoodAnim, which ends by calling AskQuestion,
 * or DoBadAnim, which only turns clicking back on. canClick blocks input while either animation
 * plays.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using System;

using System.Collections;
using UnityEngine;

namespace Games.Cap5.Game1
{
    public class SnowballGame : Clasa2MainGameScript<string>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public ObjectSequence words;
        public ObjectSequence[] snowballs;
        public ObjectSequence snowmanSplash;
        public ObjectSequence zapaFace;
        public ParticleSystemCleaner splashEffectPrefab;
        public SpriteRenderer wordRendererPrefab;
        public Sprite[] allCorrectWords;

        public int toAsk = 7;
        [ReadOnly]
        public int asked;

        /// <summary>
        /// Start positions saved in Start so AskQuestion can put thrown snowballs back.
        /// </summary>
        private Vector3[] originalSnowballsPositions;
        private Randomizer wordRandom;
        private string correctAnswer;
        private bool canClick;
        private TimeCalculator tCalc;

        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;

        void Start()
        {
            //links audio files
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            //set components
            originalSnowballsPositions = new Vector3[snowballs.Length];
            for (int i = 0; i < snowballs.Length; i++)
            {
                originalSnowballsPositions[i] = snowballs[i].transform.position;
                snowballs[i].gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += DoSnowballClick; 
            }
            // Built from the last snowball's start position, the world origin and 0.3; both
            // animations get their throw duration from its calcTime.
            tCalc = new TimeCalculator(snowballs[snowballs.Length - 1].transform.position, Vector3.zero, 0.3f);
            wordRandom = new Randomizer(words.children);

            //ask for the first time
            AskQuestion();
        }

        void DoSnowballClick(ObjectSequence target, EduUtils.Events.MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_DOWN && canClick)
            {
                // Correct when the name of the ball's current child equals the first part of the
                // word's name.
                if (target.CurrentChild.name == correctAnswer)
                {
                    goodFXSoundClip.Play();
                    Debug.Log("good answer");
                    canClick = false;
                    StartCoroutine(doGoodAnim(target.transform));
                    RegisterAnswer(true, target.CurrentChild.name);
                }
                else
                {
                    if (IsUniqueBadAnswer(target.CurrentChild.name))
                    {
                        badFXSoundClip.Play();
                        RegisterAnswer(false, target.CurrentChild.name);
                        Debug.Log("bad answer!");
                        StartCoroutine(DoBadAnim(target.gameObject.transform));
                        // Clicks stay off during the bad throw and come back at the end of
                        // DoBadAnim. A repeated wrong ball, rejected by IsUniqueBadAnswer, changes
                        // nothing.
                        canClick = false;
                    }
                }
            }
        }

        IEnumerator doGoodAnim(Transform snowBall)
        {
            //do good animation
            Color transparent = Color.white;
            // Transparent white. Fading every word renderer to it takes 0.3 s, which the following
            // wait matches.
            transparent.a = 0;
            foreach (SpriteRenderer current in words.CurrentChild.GetComponentsInChildren<SpriteRenderer>())
            {
                current.DOColor(transparent, 0.3f).SetEase(Ease.OutQuad);
            }
            yield return new WaitForSeconds(0.3f); //wait for transparent animation to finish

            SpriteRenderer completedWordRenderer = Instantiate(wordRendererPrefab);
            completedWordRenderer.transform.position = words.transform.position;
            // The completed word is parented under the current word child and made transparent
            // before it fades in to white over 0.3 s.
            completedWordRenderer.transform.parent = words.CurrentChild.transform;
            completedWordRenderer.SetColorWithChildren(transparent);
            completedWordRenderer.DOColor(Color.white, 0.3f).SetEase(Ease.OutQuad);
            // For a child named a_b, the sprite named correct_b is shown.
            completedWordRenderer.sprite = GetSprite(words.CurrentChild.name);

            zapaFace.setCurrentChildIndex(2);
            words.CurrentChild.transform.Find("pata").gameObject.SetActive(false);
            // The ball flies to the splash point and shrinks to 0.9 over the calculated time. The
            // wait matches that time, after which the ball is hidden and a random splash frame is
            // shown.
            float time = tCalc.calcTime(snowBall.position, snowmanSplash.transform.position);
            snowBall.DOMove(snowmanSplash.transform.position, time).SetEase(Ease.OutQuad);
            snowBall.DOScale(0.9f, time).SetEase(Ease.OutQuad);
            yield return new WaitForSeconds(time);
            snowBall.gameObject.SetActive(false);
            snowmanSplash.gameObject.SetActive(true);
            snowmanSplash.setRandomCurrentChildIndex();
            yield return new WaitForSeconds(1f);//wait for final animation to finish
            AskQuestion();
        }

        Sprite GetSprite(string name)
        {
            // Throws if the name has no underscore; returns null when no sprite in allCorrectWords
            // has the matching name.
            string spriteName = name.Split('_')[1];
            foreach(Sprite s in allCorrectWords)
            {
                if (s.name == "correct_" + spriteName)
                return s;
            }
            return null;
        }

        IEnumerator DoBadAnim(Transform snowBall)
        {
            zapaFace.setCurrentChildIndex(1);

            //do bad animation
            float time = tCalc.calcTime(snowBall.position, Vector3.zero);
            snowBall.DOMove(Vector3.zero, time).SetEase(Ease.OutQuad);
            snowBall.DOScale(1.1f, time).SetEase(Ease.OutQuad);
            yield return new WaitForSeconds(time - 0.05f);
            Instantiate(splashEffectPrefab, Vector3.zero, Quaternion.identity);
            yield return new WaitForSeconds(0.05f);
            // The ball stays hidden until AskQuestion reactivates every snowball.
            snowBall.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.7f);
            canClick = true;
        }

        void AskQuestion()
        {
            // asked is counted at each question, so with the default toAsk of 7 the eighth call
            // ends the game instead of asking.
            if (asked >= toAsk)
            {
                Debug.Log("end game!");
                die();
                return;
            }

            for (int i = 0; i < snowballs.Length; i++)
            {
                // Restores every ball thrown earlier, hit or missed, to its saved position, unit
                // scale and active state.
                snowballs[i].transform.position = originalSnowballsPositions[i];
                snowballs[i].transform.localScale = Vector3.one;
                snowballs[i].gameObject.SetActive(true);
            }
            snowmanSplash.gameObject.SetActive(false);
            canClick = true;

            words.setCurrentChildIndex(wordRandom.getRandom());
            Transform currentObject = words.CurrentChild.transform;
            correctAnswer = words.CurrentChild.name.Split('_')[0];
            // Hiding the child named after the answer creates the gap. If no such child exists,
            // Find returns null and this line throws.
            currentObject.Find(correctAnswer).gameObject.SetActive(false);

            zapaFace.setCurrentChildIndex(0);
            Debug.Log("Asking for: " + correctAnswer);
            asked++;
            RegisterQuestion();
        }

    }
}
