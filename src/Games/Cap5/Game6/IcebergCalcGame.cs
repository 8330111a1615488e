/*
 * The bear carries a result and each of the three icebergs shows a calculation; the player clicks
 * the iceberg whose calculation gives that result. CreateCalc builds the correct calculation plus
 * distractors with nearby results, shuffles them onto the icebergs and slides the icebergs and the
 * bear in. A correct click plays stars and runs DoBearAnim, which puts the bear on the iceberg,
 * parents it there and slides the icebergs out. After that comes the next calculation or the end
 * of the game.
 */
using MathUtil;
using SimpleCalc = MathUtil.SimpleCalc;
using SimpleCalcGenerator = MathUtil.SimpleCalcGenerator;
using DG.Tweening;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Games.Cap5.Game6
{
	
    public class IcebergCalcGame : Clasa2MainGameScript<int>
    {
		public AudioClip goodFXClip;
		public AudioClip badFXClip;
        public ParticleSystemEvent starsFX;
        public ObjectSequence bear;
        public Iceberg[] iceberg;
        public SimpleCalcGenerator calcGenerator;
        public int toAsk;
        [ReadOnly]
        public int asked;

        /// <summary>
        /// Starts true, becomes false on a correct click and stays false until CreateCalc finishes.
        /// </summary>
        private bool canClick = true;
        private SimpleCalc currentCalc;
        private Vector3 bearInitialPosition;
        /// <summary>
        /// The starting x of the first three icebergs, used as the slots they slide back to. The
        /// array is built from indices 0–2 and read for every iceberg in CreateCalc, so the scene
        /// must have exactly three icebergs.
        /// </summary>
        private float[] positions;
        
        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;

        public void Start()
        {       
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip);
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip);

            foreach (var iceberg in iceberg)
            {
                iceberg.gameObject.AddComponent<MouseEventSystem>().MouseEvent += IcebergCalcGame_MouseEvent;
            }
            positions = new float[] {iceberg[0].transform.position.x, iceberg[1].transform.position.x, iceberg[2].transform.position.x};
            bearInitialPosition = bear.transform.position;
            calcGenerator.Configure();
            CreateCalc();
        }

        private void IcebergCalcGame_MouseEvent(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_DOWN && canClick)
            {
                var iceberg = target.GetComponent<Iceberg>();
                // The clicked iceberg's Result is compared with the current calculation's result.
                if (iceberg.Result == currentCalc.getResult())
                {             
                    canClick = false;
                    Debug.Log("Good!");
                    goodFXSoundClip.Play();
                    RegisterAnswer(true, iceberg.Result);
                    Instantiate(starsFX, target.transform.position, transform.rotation);
                    StartCoroutine(DoBearAnim(target.transform));
                }
                else
                {
                    if (IsUniqueBadAnswer(iceberg.Result))
                    {
                        RegisterAnswer(false, iceberg.Result);
                        Debug.Log("BAD!");
                        badFXSoundClip.Play();
                    }
                }
            }
        }

        private IEnumerator DoBearAnim(Transform target)
        {
            yield return new WaitForSeconds(1);
            foreach (var iceberg in iceberg)
            {
                iceberg.HideNumbers();
            }

            float time = 0.5f;
            bear.transform.DOMove(target.position, time);
            // The number the bear carried is hidden once it jumps onto the iceberg.
            bear.CurrentChild.transform.GetChild(0).GetComponent<ObjectSequenceNumberDisplay>().gameObject.SetActive(false);
            yield return new WaitForSeconds(time+1);
            // Parenting makes the bear ride along when the icebergs slide to x 14.
            bear.transform.SetParent(target);

            float time2 = 0.5f;
            foreach (var iceberg in iceberg)
            {
                iceberg.transform.DOMoveX(14, time2);
            }
            yield return new WaitForSeconds(time2 + .5f);
            // CreateCalc already counted this question, so the last one ends the game here.
            if (asked >= toAsk)
            {
                Debug.Log("END GAME GOOD!");               
                    die();
                yield break;
            }
            CreateCalc();
        }  

        public void CreateCalc()
        {
            // The target calculation is generated with true; distractors below use false.
            currentCalc = calcGenerator.GenerateCalc(true);
            int result = currentCalc.getResult();
            List<SimpleCalc> calcs = new List<SimpleCalc>() {currentCalc};
            // A distractor is kept only if its result is 1 to 8 away from the correct one and it
            // is not already in the list. For result 24, a calculation giving 30 is kept, while 24
            // or 33 is rejected. Generation repeats until there is one calculation per iceberg.
            int delta = 8;
            while (calcs.Count < iceberg.Length)
            {
                var otherCalc = calcGenerator.GenerateCalc(false);
                var resultDistance = Mathf.Abs(otherCalc.getResult() - result);
                if (resultDistance != 0 && resultDistance <= delta && !calcs.Contains(otherCalc))
                {
                    calcs.Add(otherCalc);
                }
            }
            ArrayUtils.randomizeList(ref calcs);
            for (var i = 0; i < iceberg.Length; i++)
            {
                var icg = iceberg[i];
                icg.ShowNumbers();
                icg.firstTerm.currentNumber = calcs[i].FirstTerm;
                icg.secondTerm.currentNumber = calcs[i].SecondTerm;
                // Sets alpha back to 1 on every sprite of the iceberg.
                var sprites = icg.GetComponentsInChildren<SpriteRenderer>();
                foreach (var spriteRenderer in sprites)
                {
                    var col = spriteRenderer.color;
                    col.a = 1;
                    spriteRenderer.color = col;
                }
                // Slides each iceberg from where DoBearAnim left it back to its stored slot.
                icg.transform.DOMoveX(positions[i], .5f).SetEase(Ease.OutExpo);
            }

            // The bear is detached from the last iceberg before being repositioned; otherwise it
            // would keep following that iceberg.
            bear.transform.parent = null;
            bear.transform.position = bearInitialPosition;

            // The bear enters from x −12 and moves to x −7.
            bear.transform.DOMoveX(-7, .5f).From(-12, true);

            bear.setRandomCurrentChildIndex();
            // The answer display sits under the first child of the bear's current pose. DoBearAnim
            // hid it, so it is shown again here with the new result.
            var answerDisplay = bear.CurrentChild.transform.GetChild(0).GetComponent<ObjectSequenceNumberDisplay>();
            answerDisplay.gameObject.SetActive(true);
            answerDisplay.setNumber(result);
            RegisterQuestion(false);
            asked++;
            Debug.Log("Asked calc: " + currentCalc);
            canClick = true;
        }  
    }
}
