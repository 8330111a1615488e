/*
 * A ball that shows either a number, an equal sign or a multiply sign, with a colour drawn from a
 * randomizer that all balls share. setNumber puts the value on the one- or two-digit display and
 * remembers it, so activeDisplay can find that display again. Init restores full opacity and picks
 * a colour for a new question. FadeOut and ResetPosition undo what the answer animation did.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Visual;
using UnityEngine;
using UnityEngine.UI;

namespace Games.Cap5.Game5
{
    public class SealBall : MonoBehaviour
    {
        public ObjectSequence actualBall;
        public ObjectSequenceNumberDisplay oneDigit;
        public ObjectSequenceNumberDisplay twoDigit;
        public GameObject equalSign;
        public GameObject multiplySign;
        public bool isEqual;
        public bool isMultiply;

        /// <summary>
        /// Picks the display by the character count of nr: 7 gives "7" and oneDigit, while 12 or -3
        /// gives twoDigit, as does any longer number. Sign balls return null.
        /// </summary>
        public ObjectSequenceNumberDisplay activeDisplay
        {
            get
            {
                if (isEqual || isMultiply) return null;
                var nrStr = nr.ToString();
                if (nrStr.Length == 1)
                {
                    return oneDigit;
                }
                return twoDigit;
            }
        }

        private Vector3 originalPosition;

        private void Awake()
        {
            // Captured before anything moves the ball; ResetPosition returns the ball here.
            originalPosition = transform.position;
        }
        
        public void setNumber(int nr)
        {
            var nrStr = nr.ToString();
            if (nrStr.Length == 1)
            {
                oneDigit.gameObject.SetActive(true);
                oneDigit.setNumber(nr);
                twoDigit.gameObject.SetActive(false);
            }
            else
            {
                twoDigit.gameObject.SetActive(true);
                twoDigit.setNumber(nr);
                oneDigit.gameObject.SetActive(false);
            }
            // Stored so that activeDisplay picks the same display setNumber just turned on.
            this.nr = nr;
        }

        private int nr;

        /// <summary>
        /// INIT is to be called every time a new calc is generated
        /// </summary>
        public void Init(bool resetColorRandom = false)
        {
            // Sets every sprite back to opaque white, undoing FadeOut's alpha tween.
            foreach (var spriteRenderer in gameObject.GetComponentsInChildren<SpriteRenderer>())
            {
                spriteRenderer.color = Color.white;
            }
            
            // ballColorRandom is static, so every SealBall draws from one randomizer. It is
            // rebuilt when asked to or before first use, with a block on child index 0.
            if (resetColorRandom || ballColorRandom == null)
            {
                ballColorRandom = new Randomizer(actualBall.children);
                ballColorRandom.randomRule.addBlock(0);
            }
            
            // Both digit displays end up hidden, so setNumber has to follow Init for a number to
            // show.
            oneDigit.gameObject.SetActive(false);
            twoDigit.gameObject.SetActive(false);
            equalSign.gameObject.SetActive(false);
            multiplySign.gameObject.SetActive(false);
            if (isEqual)
            {
                equalSign.gameObject.SetActive(true);
            }
            else if (isMultiply)
            {
                multiplySign.gameObject.SetActive(true);
            }
            actualBall.setCurrentChildIndex(ballColorRandom.getRandom());
        }

        public void FadeOut(float duration)
        {
            var invisCol = Color.white;
            invisCol.a = 0;
            foreach (var spriteRenderer in gameObject.GetComponentsInChildren<SpriteRenderer>())
            {
                spriteRenderer.DOColor(invisCol, duration).SetEase(Ease.Linear);
            }
        }

        public void ResetPosition()
        {
            transform.position = originalPosition;
        }
        
        private static Randomizer ballColorRandom;
    }

    public class SealBallMouseEvent : GenericMouseEvent<SealBall> { }
}
