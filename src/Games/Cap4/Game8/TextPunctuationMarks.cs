/*
 * Runs a punctuation quiz: a random text is shown with its mark slots hidden, and the player
 * clicks the right mark button for each slot in order. DoAsk picks the text and picture, hides
 * every slot and starts the blink on the first slot. OnMarkClick checks the clicked button against
 * the slot at markIndex, reveals that slot and advances, then either blinks the next slot or
 * counts the text and spawns stars. The stars' completion event either ends the game or calls
 * DoAsk. The same handler scales buttons on hover.
 */
using DG.Tweening;
using EduUtils;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using System.Collections.Generic;
using UnityEngine;

namespace Games.Cap4.Game8
{
    public class TextPunctuationMarks : Clasa2MainGameScript<ObjectSequence>
    {

        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public ParticleSystemCleaner starsFX;

        public ObjectSequence imageSequence;
        public ObjectSequence txtSequence;
        public ObjectSequence[] markButtons;

        /// <summary>
        /// Number of texts to play. asked is raised only when a text's last mark is placed, and the
        /// game ends once asked reaches this value.
        /// </summary>
        public int toAsk;
        [ReadOnly]
        public int asked;

        private Randomizer textRandom;
        private bool canClick;
        /// <summary>
        /// Child index of the slot now expected in the current text; marksCount is that text's
        /// child count.
        /// </summary>
        private int markIndex;
        private int marksCount;

        private List<GameObject> clickedMarks;

        //sound effects
        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;

        public void Start()
        {
            //links audio files
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            foreach (ObjectSequence current in markButtons)
            {
                current.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += OnMarkClick;
            }
            MouseEventProccessor.Instance.captureMouseMouveEvents = true;
            textRandom = new Randomizer(txtSequence.children);

            DoAsk();

        }

        void OnMarkClick(ObjectSequence target, MouseEventType type)
        {
            // A button is correct when its CurrentChildIndex equals that of the ObjectSequence on
            // the slot at markIndex, so buttons and slots must list their marks in the same order.
            if (type == MouseEventType.MOUSE_DOWN && canClick)
            {
                //good answer 
                if (target.CurrentChildIndex == txtSequence.CurrentChild.transform.GetChild(markIndex).GetComponent<ObjectSequence>().CurrentChildIndex)
                {
                   
                    //cleare blinks from the good mark to proceed to the next
                    DOTween.KillAll();
                    // KillAll stops every DOTween tween, including the looping blink and any hover
                    // scaling, so the white set here is not overwritten. White also restores full
                    // alpha, which makes the placed mark visible.
                    foreach (var markRenderer in txtSequence.CurrentChild.transform.GetChild(markIndex).GetComponentsInChildren<SpriteRenderer>())
                    {
                        markRenderer.color = Color.white;
                    }

                    ++markIndex;

                    goodFXSoundClip.Play();

                    RegisterAnswer(true, target);
                    

                    // For example, with three slots the third correct click raises markIndex to 3
                    // and finishes the text.
                    if (markIndex >= marksCount)//this was the last mark
                    {
                        canClick = false;
                        // The stars are spawned at the world origin, and their completion event,
                        // not this handler, moves on to the next text.
                        asked++;
                        //game is done, play stars effect 
                        Instantiate(starsFX, Vector3.zero, this.transform.rotation).ParticleSystemDone += TextPunctuationMarks_ParticleSystemDone;
                    }
                    else
                    {
                        clickedMarks = new List<GameObject>();
                        DoBlink();
                    }
                }

                //bad answer
                else if(IsUniqueBadAnswer(target))
                {
                    // Scored and sounded only when IsUniqueBadAnswer returns true for this button,
                    // and clicking stays enabled.
                    RegisterAnswer(false, target);
                    badFXSoundClip.Play();
                }
                
            }

            //mouse actions
            if (type == MouseEventType.ENTER)
            {
                // Hover runs whatever the value of canClick. A button not in clickedMarks grows to
                // 1.05 over 0.25 s after its running tween is killed, so the two tweens do not
                // compete. A listed button snaps back to unit scale.
                if (!clickedMarks.Contains(target.gameObject))
                {
                    target.transform.DOKill();
                    target.transform.DOScale(1.05f, 0.25f);
                }
                else
                {  
                    if (target.transform.localScale != Vector3.one)
                    {
                        target.transform.localScale = Vector3.one;
                    }
                }
            }
            if (type == MouseEventType.EXIT)
            {
                if (!clickedMarks.Contains(target.gameObject))
                {
                    target.transform.DOKill();
                    target.transform.DOScale(1f, 0.25f);
                }
                else
                {
                    if (target.transform.localScale != Vector3.one)
                    {
                        target.transform.localScale = Vector3.one;
                    }
                }
            }
        }

        void TextPunctuationMarks_ParticleSystemDone(ParticleSystemEvent target)
        {
            if (asked >= toAsk)
            {
                Debug.Log("Game Done!");
                die();
            }
            else
            {
                DoAsk();
            }
        }

        public void DoAsk()
        {
            if (asked >= toAsk)
            {
                Debug.Log("END GAME GOOD!");
                die();
            }
            else
            {
                markIndex = 0;
                // The picture index is read from the randomizer's rule right after the text draw.
                txtSequence.setCurrentChildIndex(textRandom.getRandom());
                imageSequence.setCurrentChildIndex(textRandom.randomRule.getLastBlock());
                marksCount = txtSequence.CurrentChild.transform.childCount;

                foreach (var markSlot in txtSequence.CurrentChild.transform.GetComponentsInChildren<ObjectSequence>())
                {
                    // A zero-duration fade hides each slot's current mark immediately.
                    markSlot.CurrentChild.GetComponent<SpriteRenderer>().DOFade(0, 0);
                }

                DoBlink();
                canClick = true;
                // The list must exist before any hover event, since the ENTER and EXIT branches
                // call Contains on it.
                clickedMarks = new List<GameObject>();
                RegisterQuestion();
            }
        }

        //blinking animation
        public void DoBlink()
        {
            // SetLoops(-1) repeats the half-second fade toward 0.5 alpha until the KillAll in
            // OnMarkClick stops it.
            txtSequence.CurrentChild.transform.GetChild(markIndex).GetComponent<SpriteRenderer>().DOFade(0.5f, 0.5f).SetEase(Ease.OutSine).SetLoops(-1);
        }


    }
}
