/*
 * Runs a typed-addition game over falling leaves. Each round shows a sum whose result has no zero
 * digit, and the player enters the result on a math keyboard, one digit per caret slot. The check
 * button compares the entry with the result. A correct answer locks typing and starts FadeInOut;
 * its VISIBLE event either calls die() after toAsk rounds or spawns a new leaf holder and asks
 * again, and its INVISIBLE event starts the leaves falling. A wrong answer clears the entry and is
 * registered only the first time that value is given.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using MathUtil;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Games.Cap3.Game5
{
    public class LeafGame : Clasa2MainGameScript<int>
    {
        public int toAsk = 4;
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public AudioClip clickFXClip;
        public AudioClip windClip;
        
        public GameObject checkBtn;
        public MathKeyboard mathKeyboard;
        public ObjectSequenceNumberDisplay firstTerm;
        public ObjectSequenceNumberDisplay secondTerm;
        public ObjectSequenceNumberDisplay resultTerm;
        public SimpleCalcGenerator calcGen;
        /// <summary>
        /// One caret per digit slot; the length caps how many digits can be typed.
        /// </summary>
        public Blinker[] carrets;
        public Transform leafHolderPrefab;

        [ReadOnly]
        public int asked = 0;
        
        /// <summary>
        /// Replaced by each SpawnLeaf; AnimateLeaves captures the current one for later
        /// destruction.
        /// </summary>
        private Transform leafHolder;

        /// <summary>
        /// Number of digits typed so far, which is also the index of the caret to show next.
        /// </summary>
        private int currentTypingIndex = 0;
        private bool canType;
        private SimpleCalc currentCalc;

        private FadeScreen fScreen;

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;
        private SoundClip clickFXSoundClip;
        private SoundClip windSoundClip;

        private void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip,"SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip,"SFX");
            clickFXSoundClip = SoundManager.getInstance().addSound(clickFXClip,"SFX");
            windSoundClip = SoundManager.getInstance().addSound(windClip,"SFX");
            
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            fScreen.FadeEvent += FScreen_FadeEvent;
            calcGen.Configure();
            checkBtn.gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent+= doCheckClick;
            mathKeyboard.MathKeyPressed += MathKeyboard_MathKeyPressed;
            // SpawnLeaf must run before AnimateLeaves, which iterates the current leafHolder.
            SpawnLeaf();
            AskQuestion();
            AnimateLeaves();
        }

        private void FScreen_FadeEvent(FadeScreen target, FadeState state)
        {
            if (state == FadeState.VISIBLE)
            {
                if (asked >= toAsk)
                {
                    fScreen.KillFade(FadeState.INVISIBLE,false);
                    die();
                }
                else
                {
                    SpawnLeaf();
                    AskQuestion();
                }
            }
            else if(state == FadeState.INVISIBLE)
            {
                AnimateLeaves();
            }
        }

        private void doCheckClick(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.CLICK)
            {
                // A result of 0 means nothing is typed, so the check does nothing; AskQuestion
                // never picks an answer of 0.
                if (resultTerm.currentNumber != 0 && canType)
                {
                    if (resultTerm.currentNumber == currentCalc.getResult())
                    {
                        RegisterAnswer(true, resultTerm.currentNumber);
                        canType = false;
                        Debug.Log("good answer");
                        goodFXSoundClip.Play();

                        // The round continues in FScreen_FadeEvent when the fade reports VISIBLE.
                        fScreen.FadeInOut(FADE_IN_OUT_DURATION);
                    }
                    else
                    {
                        // Saved before the entry is reset to 0 below.
                        var badAnswer = resultTerm.currentNumber;
                        currentTypingIndex = 0;
                        foreach (var carret in carrets)
                        {
                            carret.gameObject.SetActive(false);
                        }
                        carrets[currentTypingIndex].gameObject.SetActive(true);
                        resultTerm.gameObject.SetActive(false);
                        resultTerm.setNumber(0);
                            
                        if (IsUniqueBadAnswer(badAnswer))
                        {
                            Debug.Log("bad answer");
                            RegisterAnswer(false, badAnswer);
                            badFXSoundClip.Play();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each new digit becomes the next higher place. Pressing 4 then 2 gives 4 + 10 × 2 = 24,
        /// so digits are entered ones first. Backspace removes the highest digit.
        /// </summary>
        private void MathKeyboard_MathKeyPressed(MathKeyType keyType, int keyValue, GameObject key)
        {
            if (keyType == MathKeyType.NUMBER)
            {
                if (canType)
                {
                    clickFXSoundClip.Play();

                    resultTerm.gameObject.SetActive(true);
                    // Once every slot is filled, further digits are ignored, though the click
                    // sound still plays.
                    if (currentTypingIndex < carrets.Length)
                    {
                        if (currentTypingIndex == 0)
                        {
                            resultTerm.setNumber(keyValue);
                        }
                        else
                        {
                            resultTerm.setNumber(resultTerm.currentNumber + (int)(Mathf.Pow(10, currentTypingIndex) * keyValue));
                        }

                        currentTypingIndex += 1;
                        //disable all carrets
                        foreach (var carret in carrets)
                        {
                            carret.gameObject.SetActive(false);
                        }
                        // After the last slot is filled, no caret is shown.
                        if (currentTypingIndex < carrets.Length)
                        {
                            //enable that will be used
                            carrets[currentTypingIndex].gameObject.SetActive(true);
                        }
                    }
                }
            }
            else if (keyType == MathKeyType.BACKSPACE)
            {
                if (currentTypingIndex > 0)
                {
                    currentTypingIndex--;
                    // Keeps only the remaining lower digits: with 24 and two digits typed, the
                    // index drops to 1 and 24 % 10 gives 4. At index 0, % 1 gives 0.
                    resultTerm.setNumber(resultTerm.currentNumber % ((int)Mathf.Pow(10,currentTypingIndex)));
                    if (currentTypingIndex == 0)
                    {
                        resultTerm.gameObject.SetActive(false);
                    }

                    foreach (var carret in carrets)
                    {
                        carret.gameObject.SetActive(false);
                    }

                    carrets[currentTypingIndex].gameObject.SetActive(true);
                }
            }
        }

        void AskQuestion()
        {
            currentCalc = null;
            var isGood = false;
            while (!isGood)
            {
                currentCalc = calcGen.GenerateCalc();
                var result = currentCalc.getResult();
                // Results such as 10, 20 or 105 are rejected and redrawn, while 13 is kept. This
                // also keeps the answer from being 0, which the check treats as empty.
                isGood = !result.ToString().Contains("0");
            }

            firstTerm.setNumber(currentCalc.FirstTerm);
            secondTerm.setNumber(currentCalc.SecondTerm);
            
            resultTerm.setNumber(0);
            resultTerm.gameObject.SetActive(false);
            foreach (var carret in carrets)
            {
                carret.gameObject.SetActive(false);
            }

            // Typing restarts at the first slot.
            carrets[0].gameObject.SetActive(true);
            currentTypingIndex = 0;
            canType = true;

            asked++;
            RegisterQuestion(false);
            
            Debug.Log(currentCalc.getResult());
        }

        /// <summary>
        /// Plays the wind sound and creates a new leaf holder with each leaf showing its first
        /// child.
        /// </summary>
        void SpawnLeaf()
        {
            windSoundClip.Play();

            leafHolder = Instantiate(leafHolderPrefab);
            foreach (Transform leaf in leafHolder)
            {
                leaf.gameObject.GetComponent<ObjectSequence>().setCurrentChildIndex(0);
            }
        }

        /// <summary>
        /// Each leaf gets a random duration of 1 to 3 seconds, a sideways punch, and a fall of its
        /// current child to a random Y between -5.9 and -6.8. The tween with the longest duration
        /// destroys the holder when it completes. With durations 1.4, 2.7 and 2.1, the 2.7s tween
        /// does it.
        /// </summary>
        void AnimateLeaves()
        {
            Debug.Log("Do Lead Anim");
            var maxTime = float.MinValue;
            Tween maxAnim = null;
            foreach (Transform leaf in leafHolder)
            {
                var animTime = Random.Range(1, 3f);
                
                leaf.DOPunchPosition(new Vector3(Random.Range(2f,3f), 0, 0), animTime, 0, 0).SetEase(Ease.Linear);
                var anim = leaf.gameObject.GetComponent<ObjectSequence>().CurrentChild.transform
                    .DOMoveY(Random.Range(-5.9f,-6.8f), animTime).SetEase(Ease.Linear);

                if (animTime > maxTime)
                {
                    maxTime = animTime;
                    maxAnim = anim;
                }
            }

            // The local copy keeps the callback on this holder even after SpawnLeaf replaces
            // leafHolder.
            var animatedHolder = leafHolder;
            maxAnim.OnComplete(() => LeafAnimDone(animatedHolder));
        }

        void LeafAnimDone(Transform holder)
        {
            Destroy(holder.gameObject);
        }
    }
}
