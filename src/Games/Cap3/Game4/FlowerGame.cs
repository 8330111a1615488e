/*
 * Runs a syllable-finding game. Each round picks a random word, hides its sprite, shows its image,
 * and places syllables on up to nine random flowers; syllables whose object name ends in "good"
 * are correct. Clicking a correct flower tints it and counts it. Once all good syllables are
 * found, input locks and doGoodAnimation flies those flowers into the image and reveals the word.
 * It then fades and either calls die() after toAsk rounds or asks again. A wrong flower registers
 * a bad answer only on its first click.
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
using Sirenix.OdinInspector;
using UnityEngine;

namespace Games.Cap3.Game4
{
    public class FlowerGame : Clasa2MainGameScript<Flower>
    {
        public int toAsk = 5;
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        
        public ObjectSequence word;
        public ObjectSequence image;
        public Flower[] flowers;

        [ReadOnly]
        public int asked = 0;
        
        /// <summary>
        /// Built once in Start over the word sprites and shared by every round.
        /// </summary>
        private Randomizer wordRandom;
        /// <summary>
        /// One index selects the word sprite, the image and each flower's FlowerWord, so all three
        /// must be in the same order.
        /// </summary>
        private int currentWordIndex;
        private int goodFlowerCount;
        private int clickedFlowers = 0;
        private bool canClick = false;
        private List<Flower> goodFlowers;
        
        /// <summary>
        /// Its alpha is set to 0 in Start; used to hide the word and fade flowers out.
        /// </summary>
        private Color transparent = Color.white;

        private FadeScreen fScreen;
        
        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;
        
        private void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip,"SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip,"SFX");
            
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            transparent.a = 0;
            wordRandom = new Randomizer(word.children);
            foreach (var flower in flowers)
            {
                flower.gameObject.GetOrAddComponent<FlowerMouseEvent>().MouseEvent+= doFlowerClick;
            }
            AskQuestion();
        }

        private void doFlowerClick(Flower target, MouseEventType type)
        {
            if (type == MouseEventType.CLICK)
            {
                if (canClick)
                {
                    // Takes the last active syllable of the current word on the clicked flower;
                    // AskQuestion is what activates them.
                    GameObject flowerWord = null;
                    foreach (var syllable in target.words[currentWordIndex].allWords)
                    {
                        if (syllable.activeSelf)
                        {
                            flowerWord = syllable;
                        }
                    }

                    if (flowerWord.name.EndsWith("good"))
                    {
                        // A second click on a flower already found does nothing.
                        if (!goodFlowers.Contains(target))
                        {
                            goodFXSoundClip.Play();

                            goodFlowers.Add(target);
                            var newColor = Color.white;
                            // The 0.7 alpha marks a flower as found until Reset restores white.
                            newColor.a = 0.7f;
                            Debug.Log("Good");
                            RegisterAnswer(true, target);
                            clickedFlowers++;
                            foreach (var spr in target.gameObject.GetComponentsInChildren<SpriteRenderer>())
                            {
                                spr.color = newColor;
                            }

                            // With goodSyllablesCount 2, the second distinct good flower finishes
                            // the word.
                            if (clickedFlowers >= goodFlowerCount)
                            {
                                Debug.Log("word done!");
                                canClick = false;
                                StartCoroutine(doGoodAnimation());
                            }
                            else
                            {
                                RegisterQuestion(false);
                            }
                        }
                    }
                    else if (IsUniqueBadAnswer(target))
                    {
                        RegisterAnswer(false, target);
                        Debug.Log("Bad");
                        badFXSoundClip.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Flowers fade and move to the image while the word fades in, all over 0.7s. The method
        /// then waits that long, starts FadeInOut and waits its full duration before ending the
        /// game or asking again.
        /// </summary>
        IEnumerator doGoodAnimation()
        {
            foreach (var flower in goodFlowers)
            {
                foreach (var sprite in flower.gameObject.GetComponentsInChildren<SpriteRenderer>())
                {
                    sprite.DOColor(transparent, 0.7f).SetEase(Ease.Linear);
                }

                flower.transform.DOMove(image.transform.position, 0.7f).SetEase(Ease.Linear);
            }

            word.GetCurrentSavedComponent<SpriteRenderer>().DOColor(Color.white, 0.7f).SetEase(Ease.Linear);
            yield return new WaitForSeconds(0.7f);
            fScreen.FadeInOut(FADE_IN_OUT_DURATION);
            yield return new WaitForSeconds(FADE_IN_OUT_DURATION);
            if (asked >= toAsk)
            {
                Debug.Log("end game");
                // Stops the fade in its VISIBLE state before die().
                fScreen.KillFade(FadeState.VISIBLE, false);
                die();
            }
            else
            {
                AskQuestion();
            }
        }

        void AskQuestion()
        {
            // Every flower is reset and hidden; only those picked below are shown again.
            foreach (var flower in flowers)
            {
                flower.Reset();
                flower.gameObject.SetActive(false);
            }
            
            currentWordIndex = wordRandom.getRandom();
            word.setCurrentChildIndex(currentWordIndex);
            image.setCurrentChildIndex(currentWordIndex);

            var indexList = new List<int>();
            // Indices 0 to goodSyllablesCount - 1 of allWords are the correct syllables.
            for (int i = 0; i < flowers[0].words[currentWordIndex].goodSyllablesCount; i++)
            {
                indexList.Add(i);
            }

            // At most nine syllables are placed. With 12 syllables, 3 of them good, cap is 9:
            // indices 0, 1 and 2 plus six draws from badRandom, which spans goodSyllablesCount to
            // Length - 1.
            var cap = (flowers[0].words[currentWordIndex].allWords.Length <= 9) ? flowers[0].words[currentWordIndex].allWords.Length : 9;
            Randomizer badRandom = new Randomizer(flowers[0].words[currentWordIndex].goodSyllablesCount,
                flowers[0].words[currentWordIndex].allWords.Length - 1);
            while (indexList.Count < cap)
            {
                indexList.Add(badRandom.getRandom());
            }

            // Each of the cap draws shows one flower and activates the syllable at indexList[i] on
            // it. The layout is read from flowers[0], so every flower's words must match it.
            Randomizer flowerRandom = new Randomizer(flowers);
            int flowerIndex = -1;
            for (int i = 0; i < cap; i++)
            {
                flowerIndex = flowerRandom.getRandom();
                flowers[flowerIndex].gameObject.SetActive(true);
                flowers[flowerIndex].words[currentWordIndex].allWords[indexList[i]].SetActive(true);
            }

            goodFlowerCount = flowers[0].words[currentWordIndex].goodSyllablesCount;
            goodFlowers = new List<Flower>();
            clickedFlowers = 0;
            // The word stays hidden until doGoodAnimation fades it in.
            word.GetCurrentSavedComponent<SpriteRenderer>().color = transparent;
            canClick = true;
            asked++;
            RegisterQuestion(false);
        }
    }
    
    public class FlowerMouseEvent : GenericMouseEvent<Flower>{}
}
