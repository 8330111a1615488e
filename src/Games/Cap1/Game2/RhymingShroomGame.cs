/*
 * Runs rhyme rounds in which several mushrooms each show a word from a randomly chosen group, a
 * snail crawls in carrying a word, and the player clicks the mushroom whose group matches the
 * snail's word. Start builds the mushrooms once and keeps their word objects in shroomWords, in
 * the order of shroomSpawnLocations. Each round, AskQuestion shows the mushrooms again, may
 * regroup them, picks the correct mushroom by index and spawns a new snail. A correct click hides
 * the other mushrooms and sends the snail to its last point, after which the next round begins,
 * until toAsk rounds have been asked.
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

namespace Games.Cap1.Game2
{
    public class RhymingShroomGame : Clasa2MainGameScript<GameObject>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public int toAsk = 12;

        public Transform[] shroomSpawnLocations;
        public Transform[] snailLocations;

        public ObjectSequence shroomPrefab;
        public ObjectSequence shroomWordPrefab;
        public ObjectSequence snailPrefab;
        public ObjectSequence snailWordPrefab;

        [ReadOnly]
        public int asked = 0;
        public bool alwaysRecreateCategories = true;

        /// <summary>
        /// One randomizer per snail word group, built over that group's word children; it picks the
        /// snail's word within the chosen group.
        /// </summary>
        private List<Randomizer> wordRandomizers = new List<Randomizer>();

        private List<ObjectSequence> shroomWords = new List<ObjectSequence>();

        /// <summary>
        /// Index into shroomWords of the mushroom that counts as correct in this round.
        /// </summary>
        private int correctShroomIndex = -1;

        private bool createdCategories = false;

        public ParticleSystemEvent goodEffectPrefab;

        private Randomizer correctShroomRandom;

        /// <summary>
        /// Passed to DOMove as the duration, so each snail leg takes this many seconds whatever the
        /// distance.
        /// </summary>
        public float snailSegmentSpeed = 4.0f;

        private ObjectSequence currentSnail;

        private bool canClick = false;

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;
        private SoundClip clickFXSoundClip;

        void Start()
        {
            SoundManager.reset();

            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            Randomizer shroomRandom = new Randomizer(shroomPrefab.children);

            for (int i = 0; i < shroomSpawnLocations.Length; i++)
            {
                ObjectSequence seq = Instantiate(shroomPrefab, shroomSpawnLocations[i].position, Quaternion.identity);

                // Picks which child look of this mushroom is shown. The word is placed at that
                // child's first child and parented to it, so it moves and hides along with that
                // look.
                seq.setCurrentChildIndex(shroomRandom.getRandom());

                ObjectSequence word = Instantiate(shroomWordPrefab, seq.CurrentChild.transform.GetChild(0).position, Quaternion.identity);
                word.transform.parent = seq.CurrentChild.transform;

                shroomWords.Add(word);

                // Every child gets the click handler, since any of them may be the one shown.
                foreach (GameObject child in seq.children)
                {
                    child.GetOrAddComponent<MouseEventSystem>().MouseEvent += doShroomClick;
                }
            }

            correctShroomRandom = Randomizer.CreateRandomizer<SemiRandom>(shroomWords);

            for (int i = 0; i < snailWordPrefab.children.Length; i++)
            {
                wordRandomizers.Add(new Randomizer(snailWordPrefab.GetSavedComponentAt<ObjectSequence>(i).children));
            }

            AskQuestion();
        }

        private void doShroomClick(GameObject target, MouseEventType type)
        {
            if (type != MouseEventType.MOUSE_DOWN) return;
            if (!canClick) return;

            // The clicked object is a mushroom look, and its word is the ObjectSequence found
            // beneath it. The word's position in shroomWords decides correctness, so a different
            // mushroom with the same group still counts as wrong.
            ObjectSequence word = target.GetComponentInChildren<ObjectSequence>();

            if (shroomWords.IndexOf(word) == correctShroomIndex)
            {
                canClick = false;
                Debug.Log("good answer");
                goodFXSoundClip.Play();

                // The effect object is destroyed when its particle system reports that it is done.
                Instantiate(goodEffectPrefab, Vector3.zero, Quaternion.identity)
                    .ParticleSystemDone += ((eTarget) => { Destroy(eTarget.gameObject); });

                currentSnail.transform.DOMove(snailLocations[2].position, snailSegmentSpeed)
                    .SetEase(Ease.Linear)
                    .OnComplete(() => { StartCoroutine(SnailAnimDone()); });

                RegisterAnswer(true, target);

                // Each word's parent is its mushroom's shown look; every look except the clicked
                // one is hidden until the next AskQuestion turns them back on.
                foreach (ObjectSequence shroomWord in shroomWords)
                {
                    if (shroomWord.transform.parent.gameObject != target)
                    {
                        shroomWord.transform.parent.gameObject.SetActive(false);
                    }
                }
            }
            else if(IsUniqueBadAnswer(target))
            {
                Debug.Log("bad answer");
                RegisterAnswer(false, target);
                badFXSoundClip.Play();
            }
        }

        IEnumerator SnailAnimDone()
        {
            yield return new WaitForSeconds(1.0f);

            AskQuestion();
        }

        private void AskQuestion()
        {
            if (asked >= toAsk)
            {
                die();
                return;
            }

            foreach (ObjectSequence word in shroomWords)
            {
                word.transform.parent.gameObject.SetActive(true);
            }

            // The previous snail and its word are removed before a new one is created.
            if (currentSnail != null)
            {
                Destroy(currentSnail.gameObject);
            }

            // With alwaysRecreateCategories off, mushroom word groups are set only once, in the
            // first round.
            if (alwaysRecreateCategories || !createdCategories)
            {
                createdCategories = true;
                Randomizer wordRandom = new Randomizer(shroomWordPrefab.children);

                foreach (ObjectSequence shroomWord in shroomWords)
                {
                    shroomWord.setCurrentChildIndex(wordRandom.getRandom());
                }
            }

            int chosenIndex = -1;

            bool isGood = false;

            // Draws the correct mushroom again until the word randomizer of its group reports
            // numbers left.
            while (!isGood)
            {
                correctShroomIndex = correctShroomRandom.getRandom();

                chosenIndex = (int)shroomWords[correctShroomIndex].CurrentChildIndex;

                if (wordRandomizers[chosenIndex].randomRule.hasNumbersLeft())
                {
                    isGood = true;
                }
            }

            currentSnail = Instantiate(snailPrefab, snailLocations[0].position, Quaternion.identity);
            currentSnail.setRandomCurrentChildIndex();

            ObjectSequence snailWord = Instantiate(snailWordPrefab);

            // The word is attached under the first child of the snail's shown look and centred
            // there.
            snailWord.transform.parent = currentSnail.CurrentChild.transform.GetChild(0);
            snailWord.transform.localPosition = Vector3.zero;

            // The outer index selects the group shared with the correct mushroom, and the inner
            // index picks a word from that group.
            snailWord.setCurrentChildIndex(chosenIndex);

            snailWord.GetCurrentSavedComponent<ObjectSequence>().setCurrentChildIndex(wordRandomizers[chosenIndex].getRandom());

            // Clicks are accepted only once the snail reaches its second point.
            currentSnail.transform.DOMove(snailLocations[1].position, snailSegmentSpeed)
                .SetEase(Ease.Linear)
                .OnComplete(() => { canClick = true; });

            // asked counts rounds as they start, so the last round played is the toAsk-th.
            asked++;
            RegisterQuestion();
        }
    }
}
