/*
 * Shows a random word entry and gives each ladybird a group sprite, one of which has the same
 * index as the word; the player must click that ladybird. DoAsk sets up the word, hides its answer
 * slot and its "correct" children, and picks ladybird looks and groups while blocking the word's
 * index from the decoys. A right click wakes the ladybird, flies a copy of its group into the
 * answer slot and reveals the word's "correct" children. A star effect then either ends the game
 * or starts a fade, whose covered state calls DoAsk.
 */
using EduUtils.GameUtil;
using EduUtils.Visual.FadeScreen;
using System.Collections;
using EduUtils.Events;
using EduUtils.Visual;
using UnityEngine;
using DG.Tweening;
using System;
using EduUtils.Common;
using EduUtils.Sound;

namespace Games.Cap7.Game1
{
    public class BeetleWordGame : Clasa2MainGameScript<ObjectSequence>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public ParticleSystemEvent starsFX;     
        public ObjectSequence words;
        /// <summary>
        /// Indexed by the clicked ladybird's look index, so it needs one sprite per child of a
        /// ladybird sequence.
        /// </summary>
        public Sprite[] awakenedSprites;
        public ObjectSequence[] lady_birds;
        public int toAsk;

        [ReadOnly]
        public int asked;

        bool canClick = true;

        /// <summary>
        /// wordRandom picks the word, and its last block is read later as the correct group index.
        /// ladyBirdRandom picks each ladybird's look.
        /// </summary>
        Randomizer wordRandom, ladyBirdRandom;
        /// <summary>
        /// Found anew in each DoAsk and filled with the chosen group after a right answer.
        /// </summary>
        ObjectSequence answerSlot;

        FadeScreen fScreen;

        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;

        public void Start()
        {

            EduUtils.Sound.SoundManager.reset();

            goodFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(badFXClip, "SFX");

            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");

            // A fade's VISIBLE state builds the next question while the screen is covered;
            // INVISIBLE turns clicking back on.
            fScreen.FadeEvent += FScreen_FadeEvent;

            // Every ladybird draws its look from the first ladybird's children, so every ladybird
            // sequence needs at least as many children.
            ladyBirdRandom = new Randomizer(lady_birds[0].children);
            wordRandom = new Randomizer(words.children);

            DoAsk();
        }

        private void FScreen_FadeEvent(FadeScreen target, FadeState state)
        {
            if(state == FadeState.VISIBLE)
            {
                DoAsk();
            }

            if(state == FadeState.INVISIBLE)
            {
                canClick = true;
            }
        } 

        void DoAsk()
        {
            words.setCurrentChildIndex(wordRandom.getRandom());

            var currentWordSequence = words.CurrentChild.GetComponent<ObjectSequence>();

            // A random variant of the chosen word is shown.
            currentWordSequence.setRandomCurrentChildIndex();

            // Index 1 of this lookup, which includes inactive objects, is used as the answer slot;
            // it stays hidden until the question is answered.
            answerSlot = currentWordSequence.GetComponentsInChildren<ObjectSequence>(true)[1];
            answerSlot.gameObject.SetActive(false);

            // Children whose names start with "correct" stay hidden until the right ladybird is
            // clicked.
            foreach(var child in currentWordSequence.CurrentChild.transform.GetChildrenAsGameObjects())
            {
                if (child.name.StartsWith("correct"))
                    child.SetActive(false);
            }

            // The int overload of Random.Range excludes its upper bound, so any ladybird may hold
            // the correct group.
            int correctLadyBird = UnityEngine.Random.Range(0, lady_birds.Length);

            var decoyRandom = new Randomizer(words.children);

           // The decoy randomizer blocks the correct group so only the correct ladybird shows it.
           decoyRandom.randomRule.addBlock(wordRandom.randomRule.getLastBlock());

            for (int i = 0; i < lady_birds.Length; i++)
            {
                lady_birds[i].setCurrentChildIndex(ladyBirdRandom.getRandom(true));
                // The handler is taken off before it is added, so a ladybird child reused across
                // questions carries one subscription.
                lady_birds[i].CurrentChild.GetOrAddComponent<MouseEventSystem>().MouseEvent -= OnLadyBirdClick;
                lady_birds[i].CurrentChild.GetOrAddComponent<MouseEventSystem>().MouseEvent += OnLadyBirdClick;

                // Word indices 4 and 5 are blocked together: when the word is 4 no decoy shows 5,
                // and when it is 5 no decoy shows 4.
                if (wordRandom.randomRule.getLastBlock() == 4)
                {
                    decoyRandom.randomRule.addBlock(5);
                }else if(wordRandom.randomRule.getLastBlock() == 5)
                {
                    decoyRandom.randomRule.addBlock(4);
                }


                var ladyBirdGroup = lady_birds[i].CurrentChild.GetComponentInChildren<ObjectSequence>();

                if (i == correctLadyBird)
                {
                    // The click check compares this index with words.CurrentChildIndex, so it
                    // relies on getLastBlock returning the word index just drawn.
                    ladyBirdGroup.setCurrentChildIndex(wordRandom.randomRule.getLastBlock());
                }
                else
                    ladyBirdGroup.setCurrentChildIndex(decoyRandom.getRandom());

                // A zero-length fade restores full opacity to groups faded out by earlier clicks.
                ladyBirdGroup.CurrentChild.GetComponent<SpriteRenderer>().DOFade(1, 0f);
 
            }

            asked++;

            RegisterQuestion(false);

        }

        /// <summary>
        /// target is a ladybird's current child. Its first child holds the group sequence, and its
        /// parent sequence's index picks the awakened sprite.
        /// </summary>
        void OnLadyBirdClick(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_DOWN && canClick)
            {
                var targetGroup = target.transform.GetChild(0).GetComponent<ObjectSequence>();

                uint groupNumber = targetGroup.CurrentChildIndex;
                uint randomWord = words.CurrentChildIndex;
                int ladyBirdIndex = (int)target.transform.parent.GetComponent<ObjectSequence>().CurrentChildIndex;

                if (groupNumber == randomWord)
                {
                    // The original sprite is kept so resetLadyBird can restore it 2 s after the
                    // flight ends.
                    var defaultSprite = target.GetComponent<SpriteRenderer>().sprite;

                    target.GetComponent<SpriteRenderer>().sprite = awakenedSprites[ladyBirdIndex];

                    // The ladybird's own group is hidden while a copy flies 0.5 s to the answer
                    // slot, fading out on the way.
                    targetGroup.CurrentChild.GetComponent<SpriteRenderer>().DOFade(0, 0);

                    var copy = Instantiate(targetGroup, target.transform.position, transform.rotation);

                    goodFXSoundClip.Play();

                    RegisterAnswer(true, targetGroup);

                    // Input stays off until the next fade reaches INVISIBLE.
                    canClick = false;

                    copy.CurrentChild.GetComponent<SpriteRenderer>().DOFade(0, 0.5f);

                    copy.transform.DOMove(answerSlot.transform.position, 0.5f).OnComplete(() =>
                    {
                        StartCoroutine(resetLadyBird(defaultSprite, target));

                        Destroy(copy.gameObject, 0.1f);
               
                        // The slot shows the clicked group, and its star effect's completion
                        // either ends the game or starts the next fade.
                        answerSlot.setCurrentChildIndex(targetGroup.CurrentChildIndex);

                        Instantiate(starsFX, answerSlot.transform.position, transform.rotation).ParticleSystemDone += BeetleWordGame_ParticleSystemDone;
                        answerSlot.gameObject.SetActive(true);

                        // Only the "correct" children of the word's variant are shown, moved to
                        // local zero and drawn on foreground3; the rest are hidden.
                        foreach (var child in words.CurrentChild.GetComponent<ObjectSequence>().CurrentChild.transform.GetChildrenAsGameObjects())
                        {
                            Debug.Log(child.name);

                            if (child.name.StartsWith("correct"))
                            {

                                child.SetActive(true);

                                child.transform.localPosition = Vector3.zero;

                                child.GetComponent<SpriteRenderer>().sortingLayerName = "foreground3";
                            }
                            else
                            {
                                child.SetActive(false);
                            }
                        }
                    });
                      
                }
                else
                { 
                    // When IsUniqueBadAnswer accepts it, the wrong group fades out at once with a
                    // sound and is registered. Input stays on either way.
                    if (IsUniqueBadAnswer(targetGroup))
                    {
                        targetGroup.CurrentChild.GetComponent<SpriteRenderer>().DOFade(0, 0);

                        badFXSoundClip.Play();
                        RegisterAnswer(false, targetGroup);
                        Debug.Log("Bad!");
                    }
                    
                }
            }
        }

        IEnumerator resetLadyBird(Sprite defaultSprite, GameObject target)
        {
            yield return new WaitForSeconds(2f);
            target.GetComponent<SpriteRenderer>().sprite = defaultSprite;
        }

        void BeetleWordGame_ParticleSystemDone(ParticleSystemEvent target)
        {
            // asked is counted in DoAsk, so the game ends after the toAsk-th word is answered.
            if(asked >= toAsk)
            {
                Debug.Log("GAME END!");
                die();
            }
            else
                fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
        }

    }
}
