/*
 * Holds one mushroom's visuals and the calculation shown on it, and exposes its clicked state
 * through the sprite's alpha.
 */
using UnityEngine;
 using EduUtils.Visual;
using MathUtil;

namespace Games.Cap8.Game6
{
    public class Mushroom : MonoBehaviour
    {
        public ObjectSequence shroom;
        public ObjectSequenceNumberDisplay firstTerm;
        public ObjectSequenceNumberDisplay secondTerm;
        public GameObject calcHolder;
        public SimpleCalc calc;

        public Transform JumpTarget;

        public bool clicked
        {
            get
            {
                // Any alpha other than exactly 1 on the current child's sprite counts as clicked.
                return shroom.GetCurrentSavedComponent<SpriteRenderer>().color.a != 1f;
            }

            set
            {
                shroom.GetSavedComponentAt<SpriteRenderer>(0).color = new Color(1f, 1f, 1f, value ? 0.7f : 1f);

                // Clearing clicked also returns the sequence to its first child and shows the
                // calculation again, undoing what DoGoodAnim leaves behind.
                if(value == false)
                {
                    shroom.setCurrentChildIndex(0);
                    calcHolder.SetActive(true);
                }
            }
        }

        public void setCalc(SimpleCalc simpleCalc)
        {
            firstTerm.setNumber(simpleCalc.FirstTerm);
            secondTerm.setNumber(simpleCalc.SecondTerm);

            calc = simpleCalc;
        }
    }
}
