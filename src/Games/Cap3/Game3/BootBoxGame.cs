/*
 * Runs a round-based addition game. Each round, one boot shows a sum equal to the box number, and
 * the other boots show different sums within 9 of it. Start registers the sounds, creates the fade
 * screen, sets up the first round and hooks each boot's clicks to DoBootClick. A correct click
 * locks input and plays DoGoodAnim, which either calls die() after toAsk rounds or starts a fade.
 * When the fade reaches VISIBLE, AskQuestion builds the next round. A wrong sum is registered and
 * sounded only the first time it is clicked.
 */
using System.Collections.Generic;
using DG.Tweening;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using MathUtil;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Games.Cap3.Game3
{
    public class BootBoxGame : Clasa2MainGameScript<int>
    {
        /// <summary>
        /// Compared with asked when a correct answer's animation finishes; with 6, the sixth
        /// correct answer ends the game.
        /// </summary>
        public int toAsk = 6;

        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public Boots[] boots;
        public ObjectSequenceNumberDisplay boxNumber;
        public Transform smallBootSpawnPoint;
        public Transform smallBootTargetPoint;
        public ObjectSequence smallBootPrefab;

        /// <summary>
        /// Incremented in AskQuestion, so it counts rounds shown, including the current one.
        /// </summary>
        [ReadOnly]
        public int asked = 0;
        
        private List<SimpleCalc> calcsOnBoots;
        private int correctResult;
        public SimpleCalcGenerator calcGen;

        /// <summary>
        /// True from AskQuestion until a correct click, so clicks during the animation and fade are
        /// ignored.
        /// </summary>
        private bool canClick = false;

        private FadeScreen fScreen;

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;

        private void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip,"SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip,"SFX");
            
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            calcGen.Configure();
            // Only the VISIBLE state triggers a new round, in the middle of FadeInOut, while the
            // screen is covered.
            fScreen.FadeEvent += FScreen_FadeEvent;
            AskQuestion();
            foreach (var item in boots)
            {
                item.gameObject.GetOrAddComponent<BootsMouseEvent>().MouseEvent+= DoBootClick;
            }
        }

        private void FScreen_FadeEvent(FadeScreen target, FadeState state)
        {
            if (state == FadeState.VISIBLE)
            {
                AskQuestion();
            }
        }

        private void DoBootClick(Boots target, MouseEventType type)
        {
            if (type == MouseEventType.CLICK)
            {
                if (canClick)
                {
                    // The sum is read from the displayed digits rather than the stored calc;
                    // AskQuestion keeps every other boot's sum different from correctResult.
                    var result =  target.firstTerm.currentNumber + target.secondTerm.currentNumber;
                    if (result == correctResult)
                    {
                        goodFXSoundClip.Play();

                        Debug.Log("good click");
                        RegisterAnswer(true, result);
                        canClick = false;
                        DoGoodAnim(target);
                    }
                    else
                    {
                        // Repeating the same wrong sum gives no sound and no second bad answer.
                        if (IsUniqueBadAnswer(result))
                        {
                            Debug.Log("bad click!");
                            RegisterAnswer(false, result);
                            badFXSoundClip.Play();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The clicked boot's sprites fade out over 0.5s while a small boot with the same sprite
        /// index fades in at the spawn point. After a 0.6s delay the small boot moves to the target
        /// over 1s, so the sequence ends at about 1.6s.
        /// </summary>
        void DoGoodAnim(Boots target)
        {
            var transparent = Color.white;
            transparent.a = 0;
            var sprites = target.GetComponentsInChildren<SpriteRenderer>();
            var smallBoot = Instantiate(smallBootPrefab, smallBootSpawnPoint.position, Quaternion.identity);
            smallBoot.setCurrentChildIndex(target.boot.CurrentChildIndex);

            // Starts fully transparent so the DOColor to white below fades it in.
            smallBoot.GetCurrentSavedComponent<SpriteRenderer>().color = transparent;

            foreach (var spr in sprites)
            {
                spr.DOColor(transparent, 0.5f).SetEase(Ease.Linear);
            }

            smallBoot.GetCurrentSavedComponent<SpriteRenderer>().DOColor(Color.white, 0.5f).SetEase(Ease.Linear);

            smallBoot.transform.DOMove(smallBootTargetPoint.position, 1f)
                .SetEase(Ease.Linear).SetDelay(0.6f).OnComplete(() =>
                {
                    Destroy(smallBoot.gameObject);
                    // Because asked was already incremented when the round was asked, this is true
                    // right after the last round's correct answer.
                    if (asked >= toAsk)
                    {
                        Debug.Log("end game");
                        die();
                    }
                    else
                    {
                        fScreen.FadeInOut(FADE_IN_OUT_DURATION);
                    }
                });
        }

        void AskQuestion()
        {
            Randomizer spriteRandom = new Randomizer(boots[0].boot.children);
            calcsOnBoots = new List<SimpleCalc>();
            // The first generated calc defines the answer; its result is shown on the box.
            var firstCalc = calcGen.GenerateCalc();
            correctResult = firstCalc.getResult();
            calcsOnBoots.Add(firstCalc);
            for (int i = 1; i < boots.Length; i++)
            {
                SimpleCalc calcOnBoot = null;
                while (calcOnBoot == null)
                {
                    calcOnBoot = calcGen.GenerateCalc(false);
                    // Rejects distractors that are more than 9 away or equal to the answer. With
                    // correctResult 14, a result of 23 is kept, while 24 or 14 is redrawn; the
                    // loop repeats until one passes.
                    if (Mathf.Abs(calcOnBoot.getResult() - correctResult) > 9 || calcOnBoot.getResult() == correctResult)
                    {
                        calcOnBoot = null;
                    }
                }

                calcsOnBoots.Add(calcOnBoot);
            }

            // The shuffle moves the correct calc, first in the list, to a random boot.
            ArrayUtils.randomizeList(ref calcsOnBoots);
            for (int i = 0; i < boots.Length; i++)
            {
                boots[i].boot.setCurrentChildIndex(spriteRandom.getRandom());
                boots[i].firstTerm.setNumber(calcsOnBoots[i].FirstTerm);
                boots[i].secondTerm.setNumber(calcsOnBoots[i].SecondTerm);
                // Restores full opacity, since DoGoodAnim faded the clicked boot's sprites to
                // transparent.
                foreach (var spr in boots[i].GetComponentsInChildren<SpriteRenderer>())
                {
                    spr.color = Color.white;
                }
            }

            boxNumber.setNumber(correctResult);
            canClick = true;
            
            asked++;
            RegisterQuestion(false);
            
            Debug.Log(firstCalc);
        }
    }

    /// <summary>
    /// A boot's value is firstTerm plus secondTerm; boot selects its sprite, which the small boot
    /// copies.
    /// </summary>
    public class Boots : MonoBehaviour
    {
        public ObjectSequence boot;
        public ObjectSequenceNumberDisplay firstTerm;
        public ObjectSequenceNumberDisplay secondTerm;
    }
    
    /// <summary>
    /// Added to each boot in Start, so clicks reach DoBootClick with the Boots component as target.
    /// </summary>
    public class BootsMouseEvent : GenericMouseEvent<Boots>{}
}
