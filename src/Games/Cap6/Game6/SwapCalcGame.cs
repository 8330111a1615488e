using EduUtils.Visual;
using EduUtils.Events;
using System.Collections;
using EduUtils.GameUtil;
using System.Collections.Generic;
using EduUtils.Visual.FadeScreen;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using System.Linq;
using EduUtils.Common;
using EduUtils.Sound;

namespace Games.Cap6.Game6
{

    /// <summary>
    /// A numbered star with a selection border. row limits which stars may swap with it, and line
    /// records which line the star currently sits on.
    /// </summary>
    public class ClickableStar : ObjectSequenceNumberDisplay
    {
        public enum State { IDLE, SWAPING }

        public SpriteRenderer border;
        public float swapSpeed;

        /// <summary>
        /// Selected reads true only while the border alpha is exactly 1. Each set flips the alpha,
        /// whatever value is assigned: 1 becomes 0, and any other value becomes 1.
        /// </summary>
        public bool Selected
        {
            get
            {
                return border.color.a == 1f;
            }
            set
            {
                Color borderColor = border.color;
                borderColor.a = borderColor.a == 1f ? 0f : 1f;
                border.color = borderColor;
            }
        }

        public int row;
        public int line;

        public State starState;

        /// <summary>
        /// Moves only this star onto the other star's current position, so the caller calls Swap on
        /// both stars to exchange them. A call made during a move is ignored.
        /// </summary>
        public void Swap(ClickableStar star)
        {
            if (starState == State.SWAPING)
                return;

            starState = State.SWAPING;

            // On completion the star fires OnSwapDone, flips its border and returns to IDLE, so a
            // new swap can start.
            transform.DOMove(star.transform.position, swapSpeed).SetEase(Ease.OutExpo).OnComplete(()=>
            {
                OnSwapDone?.Invoke();

                Selected = false;

                starState = State.IDLE;
            });
        }

        public event UnityAction OnSwapDone;
    }

    /// <summary>
    /// Delivers mouse events typed with the clicked ClickableStar.
    /// </summary>
    public class StarMouseEventSystem : GenericMouseEvent<ClickableStar>
    {
    }


    public class SwapCalcGame : Clasa2MainGameScript<int>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public AudioClip swapFXClip;
        public AudioClip clickFXClip;

        public GameObject checkButton;

        public ParticleSystemEvent starsFX;

        public ObjectSequenceNumberDisplay resultNumber;

        public ClickableStar[] stars;

        public int toAsk;

        [ReadOnly]
        public int asked;

        public bool allowSwapBetweenAllElements;
        public bool allowResultGreaterThan_10;

        [ReadOnly]
        public bool canClick = true;

        /// <summary>
        /// Stores each accepted calculation's digits joined in draw order, e.g. 2, 1, 4 as "214".
        /// The same factors in another order count as a new calculation.
        /// </summary>
        List<string> UsedCalcs = new List<string>();

        ClickableStar firstSelectedStar;

        /// <summary>
        /// Counts failed generation attempts since the last accepted calculation.
        /// </summary>
        int iteration;
        const int MAX_GEN_ITERATIONS = 54;
        int calcResult;

        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;
        SoundClip swapFXSoundClip;
        SoundClip clickFXSoundClip;

        FadeScreen fScreen;

        public void Start()
        {
            EduUtils.Sound.SoundManager.reset();

            goodFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(badFXClip, "SFX");

            clickFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(clickFXClip, "SFX");
            swapFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(swapFXClip, "SFX");

            // The fade screen starts invisible; its events drive the next calculation and reopen
            // input.
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");

            fScreen.FadeEvent += FScreen_FadeEvent;

            foreach (var star in stars)
            {
                star.gameObject.AddComponent<StarMouseEventSystem>().MouseEvent += OnStarClick;
            }
            
            checkButton.AddComponent<MouseEventSystem>().MouseEvent += DoCheck;

            // The first calculation is built directly; later ones come from the fade event.
            CreateCalc();
        }

        /// <summary>
        /// VISIBLE means the screen is covered, so the new numbers change out of sight. INVISIBLE
        /// reopens clicks.
        /// </summary>
        private void FScreen_FadeEvent(FadeScreen target, FadeState state)
        {
            if (state == FadeState.INVISIBLE)
            {
                canClick = true;
            }

            if (state == FadeState.VISIBLE)
            {
                CreateCalc();
            }
        }

        private void DoCheck(GameObject target, MouseEventType type)
        {
            if(type == MouseEventType.MOUSE_DOWN && canClick)
            {
                VerifyMiddleEquation();
            }
        }

        /// <summary>
        /// A first click selects a star, and a second click on the same star deselects it. A click
        /// on a star in another row is ignored unless allowSwapBetweenAllElements is set, and a
        /// click on any other allowed star starts the swap.
        /// </summary>
        private void OnStarClick(ClickableStar target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_DOWN && canClick)
            {
                // The click sound plays before any rule is checked, so ignored clicks also make
                // it.
                clickFXSoundClip.Play();
                if(firstSelectedStar != null)
                {
                    if(firstSelectedStar == target)
                    {
                        firstSelectedStar.Selected = false;
                        firstSelectedStar = null;
                        return;
                    }

                    if(!allowSwapBetweenAllElements && firstSelectedStar.row != target.row)
                    {
                        return;
                    }

                    // If either star is still moving, the selection is dropped instead of queuing
                    // a second swap.
                    if(firstSelectedStar.starState == ClickableStar.State.SWAPING || target.starState == ClickableStar.State.SWAPING)
                    {
                        firstSelectedStar.Selected = false;
                        firstSelectedStar = null;
                        return;
                    }


                    target.Selected = true;
                    // Input stays locked until the first star's move finishes and
                    // FirstSelectedStar_OnSwapDone runs. Only the first star's completion is
                    // listened to.
                    canClick = false;
                    firstSelectedStar.OnSwapDone += FirstSelectedStar_OnSwapDone;

                    StartCoroutine(DoSwap(firstSelectedStar, target));

                }
                else
                {
                    firstSelectedStar = target;
                    firstSelectedStar.Selected = true;
                    
                }
            }
        }

        /// <summary>
        /// Unsubscribes so the handler does not fire again on later swaps of this star, then clears
        /// the selection.
        /// </summary>
        private void FirstSelectedStar_OnSwapDone()
        {
            canClick = true;

            firstSelectedStar.OnSwapDone -= FirstSelectedStar_OnSwapDone;

            firstSelectedStar = null;
        }

        /// <summary>
        /// The 0.25 s pause keeps both selected borders visible before the move. Line values are
        /// exchanged at once while the stars are still moving, but each star keeps its own row
        /// value.
        /// </summary>
        IEnumerator DoSwap(ClickableStar firstStar, ClickableStar secondStar)
        {
            yield return new WaitForSeconds(0.25f);

            swapFXSoundClip.Play();

            firstStar.Swap(secondStar);
            secondStar.Swap(firstStar);
            var auxLine = firstStar.line;
            firstStar.line = secondStar.line;
            secondStar.line = auxLine;
        }

        void VerifyMiddleEquation()
        {
            List<int> factors = new List<int>();

            for(int i = 0; i < stars.Length; i++)
            {
                if (stars[i].line == 1)
                    factors.Add(stars[i].currentNumber);
            }

            var res = factors.Aggregate((x, y) => x * y);

            if (res == calcResult)
            {
                // Input stays locked through the effect and the fade; the INVISIBLE fade event
                // reopens it.
                canClick = false;

                Debug.Log("GOOD!");
                goodFXSoundClip.Play();
                RegisterAnswer(true, res);
                // The effect's completion decides between ending the game and moving to the next
                // question.
                Instantiate(starsFX, Vector3.zero, transform.rotation).ParticleSystemDone += SwapCalcGame_ParticleSystemDone;
            }
            else
            {
                // The sound and RegisterAnswer(false) happen only when IsUniqueBadAnswer accepts
                // the product. Input stays open.
                if (IsUniqueBadAnswer(res))
                {
                    badFXSoundClip.Play();
                    RegisterAnswer(false, res);
                    Debug.Log("BAD!");
                }
                
            }
        }

        private void SwapCalcGame_ParticleSystemDone(ParticleSystemEvent target)
        {
            // asked is counted in CreateCalc, so the game ends after the toAsk-th correct answer.
            if (asked >= toAsk)
            {
                Debug.Log("END GAME!");
                die();
            }
            else
                fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
        }

        /// <summary>
        /// Draws three factors from a randomizer built with 1 and 9. It either accepts them as the
        /// new question or calls itself again to redraw.
        /// </summary>
        void CreateCalc()
        {
            int a, b, c;

            int down_limit = 1;
            int up_limit = 9;
            int max_calc_result = 90;

            Randomizer factorRandom = new Randomizer(down_limit, up_limit);

            a = factorRandom.getRandom(true);
            b = factorRandom.getRandom(true);
            c = factorRandom.getRandom(true);

            string calcString = a.ToString() + b.ToString() + c.ToString();
            int result = a * b * c;

            bool goodCalc = true;

            // A draw is rejected when its product exceeds 90 or its digit string was used before.
            if(result > max_calc_result || UsedCalcs.Contains(calcString))
            {
                goodCalc = false;
            }

            // With allowResultGreaterThan_10 off, every pair product must stay at 9 or below. For
            // example, 1, 2, 4 passes with pair products 2, 4 and 8 and result 8, while 2, 3, 4
            // fails on 3 * 4 = 12.
            if(!allowResultGreaterThan_10)
            {
                //result greater than ten
                if(a*b > 9 || a * c > 9 || b * c > 9)
                {
                    goodCalc = false;
                }
                
            }


            if (goodCalc)
            {
                Debug.Log(a + " * " + b + " * " + c + " = " + result);

                // Fillers are drawn with a, b and c added as blocks to this randomizer's rule.
                Randomizer fillerRandom = new Randomizer(down_limit, up_limit);

                fillerRandom.randomRule.addBlock(a);
                fillerRandom.randomRule.addBlock(b);
                fillerRandom.randomRule.addBlock(c);

                int[] calcArray = { a, b, c };


                // Shuffling the array before filling puts the three factors on random stars, and
                // every other star gets a filler. Star positions and line values are not changed
                // here, so the factors land on whatever lines those stars hold.
                ArrayUtils.randomize(ref stars);

                for (int i = 0; i < stars.Length; i++)
                {
                    if (i < calcArray.Length)
                        stars[i].currentNumber = calcArray[i];
                    else
                        stars[i].currentNumber = fillerRandom.getRandom();
                }

                UsedCalcs.Add(calcString);
                iteration = 0;

                calcResult = result;

                resultNumber.setNumber(result);

                RegisterQuestion(false);

                asked++;
            }
            else
            {
                iteration++;
                // Once one calculation's failed attempts reach MAX_GEN_ITERATIONS the used list is
                // cleared; iteration starts over when a calculation is accepted.
                if(iteration >= MAX_GEN_ITERATIONS)
                {
                    Debug.LogError("MAX_GEN_ITTERATIONS reached! Clear buffer!");
                    UsedCalcs.Clear();
                }

                // Each rejected draw recurses until one is accepted.
                CreateCalc();
            }
        }


       
    }
}
