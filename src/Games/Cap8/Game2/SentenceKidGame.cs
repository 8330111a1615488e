/*
 * Runs a sentence-completion quiz. Each round shows a random child of sentence with its slot
 * sprite hidden, and several answer boxes offering consecutive choices. Clicking the box that
 * shows the sentence's "_1" choice flies it into the slot and plays stars. When the particles
 * finish, a fade starts. At the fade's VISIBLE point the round count advances and either the game
 * ends or the scene's resetters run and the next round is built. Clicks reopen when the fade
 * clears.
 */
using DG.Tweening;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using System.Linq;
using UnityEngine;
namespace Games.Cap8.Game2
{
    public class SentenceKidGame : Clasa2MainGameScript<int>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public ParticleSystemEvent starsFX;
        public ObjectSequence sentence;

        public ObjectSequence[] answerBox;
        public int toAsk;
        [ReadOnly]
        public int asked;

        Randomizer sentenceRandom;
        int goodIndex;
        ObjectSequence sentenceBox;
        bool canClick;

        FadeScreen fScreen;
        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;
        // Use this for initialization
        public void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
            foreach (ObjectSequence box in answerBox)
            {
                // AddComponent attaches a new SequenceMouseEvent on every Start, rather than
                // reusing one.
                box.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += DoBoxClick;
            }
            // The Randomizer is built over the sentence's children, and getRandom supplies the
            // child index shown in DoAsk.
            sentenceRandom = new Randomizer(sentence.children);
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            fScreen.FadeEvent += FScreen_FadeEvent;
            DoAsk();
        }

        void FScreen_FadeEvent(FadeScreen target, FadeState state)
        {
            if (state == FadeState.VISIBLE)
            {
                // Rounds are counted here when a round completes, not in DoAsk. With toAsk 5, the
                // fifth completed round ends the game.
                asked++;
                if (asked >= toAsk)
                {
                    Debug.Log("END GAME!");
                    die();
                }
                else
                {
                    // Every ObjectResetter in the scene is reset, not only the answer boxes.
                    foreach (ObjectResetter resetter in FindObjectsOfType<ObjectResetter>())
                        resetter.DoReset();
                    DoAsk();
                }
            }
            if (state == FadeState.INVISIBLE)
            {
                canClick = true;
            }
        }


        void DoBoxClick(ObjectSequence target, MouseEventType type)
        {
            if (type == MouseEventType.CLICK && canClick)
            {
                // The right box is the one whose shown child index equals goodIndex, which DoAsk
                // works out.
                if (target.CurrentChildIndex == goodIndex)
                {
                    canClick = false;
                    Debug.Log("GOOD!");
                    goodFXSoundClip.Play();
                    RegisterAnswer(true, (int)target.CurrentChildIndex);
                    // The box's sprites fade out while the box moves onto the slot over 0.5 s.
                    // When the move completes, the slot takes the same child index, its sprite
                    // snaps to opaque, and stars spawn; the stars' end starts the fade.
                    foreach (SpriteRenderer renderer in target.GetComponentsInChildren<SpriteRenderer>())
                    {
                        renderer.DOFade(0, 0.5f);
                    }

                    target.transform.DOMove(sentenceBox.transform.position, 0.5f).SetEase(Ease.Linear).OnComplete(
                        () =>
                        {
                            sentenceBox.setCurrentChildIndex(target.CurrentChildIndex);
                            sentenceBox.CurrentChild.GetComponent<SpriteRenderer>().DOFade(1, 0);
                            Instantiate(starsFX, sentenceBox.transform.position, transform.rotation).ParticleSystemDone += SentenceKidGame_ParticleSystemDone;
                        });
                }
                else
                {
                    // A wrong box is registered only once per child index.
                    if (IsUniqueBadAnswer((int)target.CurrentChildIndex))
                    {
                        RegisterAnswer(false, (int)target.CurrentChildIndex);
                        Debug.Log("Bad!");
                        badFXSoundClip.Play();
                    }
                }
            }
        }

        void SentenceKidGame_ParticleSystemDone(ParticleSystemEvent target)
        {
            fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
        }

        void DoAsk()
        {
            sentence.setCurrentChildIndex(sentenceRandom.getRandom());
            // Passing true includes inactive children, so the slot is found even while inactive
            // and is then activated.
            sentenceBox = sentence.CurrentChild.GetComponentInChildren<ObjectSequence>(true);
            sentenceBox.gameObject.SetActive(true);
            // A zero-duration fade hides the slot's sprite at once until the right answer fills
            // it.
            sentenceBox.CurrentChild.GetComponent<SpriteRenderer>().DOFade(0, 0);
            string prefix = sentence.CurrentChild.name;
            string fullName = prefix + "_1";
            // The right choice is the child of answerBox[0] named after the sentence child plus
            // "_1": for a child "cat", it looks for "cat_1". Its sibling index is then used for
            // every box, so all boxes need the same child order.
            goodIndex = answerBox[0].children.Where(child => (child.name == fullName)).FirstOrDefault().transform.GetSiblingIndex();

            // After the shuffle, box i shows child goodIndex + i. With goodIndex 4 and three
            // boxes, the boxes show 4, 5 and 6, and the right one is whichever box was shuffled
            // first. Each "_1" child therefore needs answerBox.Length - 1 siblings after it.
            ArrayUtils.randomize(ref answerBox);

            for (int i = 0; i < answerBox.Length; i++)
            {
                // Each box is reset before it takes its new child index.
                answerBox[i].GetComponent<ObjectResetter>().DoReset();
                answerBox[i].setCurrentChildIndex(goodIndex + i);
            }
            // Only the first question, asked from Start with no fade, opens clicks here; later
            // ones open when the fade clears.
            canClick = asked == 0;
            RegisterQuestion(false);
        }
    }
}
