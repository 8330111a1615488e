/*
 * Runs a four-colour sorting round. Each of four groups of five number shapes gets a random
 * parity/size rule and numbers that fit it. For the current colour's rule, the player clicks every
 * shape whose number fits. Group i, ruleIndexes[i], colour child i and actualColors[i] all line up
 * by index, and sentences shows the rule for the colour drawn. Each correct click paints the shape
 * and calls AskQuestion, which switches colour after five hits and ends the game after the fourth
 * colour.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using EduUtils.GameUtil;
using EduUtils.Events;
using EduUtils;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Common;

namespace Games.Cap2.Game5
{
    public class ColoringGame : Clasa2MainGameScript<int>
    {
        public AudioClip goodFXClip, badFXClip;
        private SoundClip goodFXSoundClip, badFXSoundClip;

        /// <summary>
        /// The order matters: sentence child indices are cast straight to this enum, and
        /// CreateNumbers casts a group index to it.
        /// </summary>
        public enum NumberType { PAR_SMALL, PAR_BIG, IMPAR_SMALL, IMPAR_BIG };

        public Color[] actualColors;
        public ObjectSequence colors, sentences;
        public ObjectSequenceNumberDisplay[] redDisplays, greenDisplays, brownDisplays,yellowDisplays;
        public List<NumberType> ruleIndexes = new List<NumberType>();
        /// <summary>
        /// Holds the groups in the order brown, red, yellow, green, as filled in Start.
        /// </summary>
        private List<ObjectSequenceNumberDisplay[]> allDisplays = new List<ObjectSequenceNumberDisplay[]>();
        public GameObject[] colorHolders;
        [ReadOnly]
        public int levelAsked;
        /// <summary>
        /// Counts the colours already finished, from 0 to 3.
        /// </summary>
        private int levelIndex;
        private bool canClick;

        private Randomizer colorRandom;






        // Start is called before the first frame update
        void Start()
        {
            EduUtils.Sound.SoundManager.reset();

            goodFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(badFXClip, "SFX");

            // This must be filled before CreateNumbers, which indexes allDisplays by group.
            allDisplays.AddRange(new ObjectSequenceNumberDisplay[][] { brownDisplays, redDisplays, yellowDisplays,greenDisplays });
            CreateNumbers();
            // AskQuestion runs before colorRandom exists. That works because levelAsked is still
            // 0, so the colour-change branch that uses colorRandom is not reached.
            AskQuestion();
            colorRandom = new Randomizer(colors.children);
            colors.setCurrentChildIndex(colorRandom.getRandom());
            // The sentence shown is the rule of the group whose index matches the drawn colour.
            sentences.setCurrentChildIndex((uint)ruleIndexes[(int)colors.CurrentChildIndex]);

            foreach (var group in allDisplays)
            {
                foreach (var display in group)
                {
                    // The click handler sits on each display's parent, and that parent's
                    // SpriteRenderer is what gets painted.
                    display.transform.parent.gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += doShapeClick;
                }
            }
        }

        private void doShapeClick(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_DOWN && canClick)
            {
                ObjectSequenceNumberDisplay nr = target.GetComponentInChildren<ObjectSequenceNumberDisplay>();
                // A shape from another group also counts as correct if its number has the same
                // type.
                if(getNumberType(nr.currentNumber)== (NumberType)sentences.CurrentChildIndex)
                {
                    Debug.Log("good click!");
                    goodFXSoundClip.Play();
                    target.GetComponent<SpriteRenderer>().color = actualColors[(int)colors.CurrentChildIndex];
                    // A shape already found takes no more clicks.
                    target.GetComponent<MouseEventSystem>().MouseEvent -= doShapeClick;
                    RegisterAnswer(true, nr.currentNumber);
                    AskQuestion();
                }
                else
                {
                    if (IsUniqueBadAnswer(nr.currentNumber))
                    {
                        RegisterAnswer(false, nr.currentNumber);
                        Debug.Log("bad click");
                        badFXSoundClip.Play();
                    }
                }

            }
        }

        private void AskQuestion()
        {
            // Start's call makes levelAsked 1, and each correct click adds one, so the fifth
            // correct click sees 5 and finishes the colour. Finishing paints the holder's
            // children. Then, for levelIndex 0–2, it draws and pulses the next colour; for the
            // fourth colour it schedules die after one second.
            if(levelAsked >= 5)
            {

                foreach (Transform child in colorHolders[(int)colors.CurrentChildIndex].transform)
                {
                    child.gameObject.GetComponent<SpriteRenderer>().color = actualColors[(int)colors.CurrentChildIndex];
                }
                if (levelIndex < 3)
                {
                    levelIndex++;
                    colors.setCurrentChildIndex(colorRandom.getRandom());
                    colors.transform.DOScale(1.5f, 0.3f).SetEase(Ease.InOutCubic).SetLoops(8, LoopType.Yoyo);
                    sentences.setCurrentChildIndex((uint)ruleIndexes[(int)colors.CurrentChildIndex]);
                    // Reset to 0 so that the increment below counts this call as the first
                    // question of the new colour.
                    levelAsked = 0;
                }
                else
                {
                    base.Invoke("die", 1f);
                    Debug.Log("end game");
                    return;
                }
                
            }
            levelAsked++;
            RegisterQuestion();
            canClick = true;

        }

        private void CreateNumbers()
        {
            Randomizer numberRandomizer = new Randomizer(100, 900);
            Randomizer ruleRandomizer = new Randomizer(allDisplays);

            // For each group, draws a rule, then five numbers that fit it. 500 is redrawn, and a
            // number of another type is handed to removeBlock and redrawn.
            for (int i = 0; i < 4; i++)
            {
                NumberType current = (NumberType)ruleRandomizer.getRandom();
                ruleIndexes.Add(current);
                Debug.Log(current.ToString() + " goes with color index " + i);
                for (int j = 0; j < 5; j++)
                {
                    int nr = -1;
                    bool gata = false;
                    while (!gata)
                    {
                        gata = true;
                        nr = numberRandomizer.getRandom();
                        if (nr == 500)
                        {
                            gata = false;
                        }
                        else
                        {
                            if (getNumberType(nr) != current)
                            {
                                gata = false;
                                numberRandomizer.randomRule.removeBlock(nr);
                            }
                        }
                    }

                    allDisplays[i][j].setNumber(nr);
                    

                }
            }
        }

        /// <summary>
        /// Small means below 500, par means even and impar means odd. For example, 347 is
        /// IMPAR_SMALL and 642 is PAR_BIG.
        /// </summary>
        private NumberType getNumberType(int number)
        {
            if(number<500)
            {
                if (number % 2 != 0)
                {
                    return NumberType.IMPAR_SMALL;
                }
                else
                {
                    return NumberType.PAR_SMALL;
                }
            }
            else
            {
                if (number % 2 != 0)
                {
                    return NumberType.IMPAR_BIG;
                }
                else
                {
                    return NumberType.PAR_BIG;
                }
            }
            
            
        }


    }
}
