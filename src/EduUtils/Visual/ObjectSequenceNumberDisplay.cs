using UnityEngine;

namespace EduUtils.Visual
{
    /// <summary>
    /// Shows a number digit by digit: numbers[0] is the leftmost slot and the last slot the units.
    /// A slot's child index is its digit; slots left of the number are hidden, but the one just left
    /// of a negative number shows the minus sign (child 10) when it has one.
    /// </summary>
    public class ObjectSequenceNumberDisplay : MonoBehaviour
    {
        private const int MINUS_CHILD = 10;

        public ObjectSequence[] numbers;

        [SerializeField]
        private int number = 0;

        public int currentNumber
        {
            get { return number; }
            set { setNumber(value); }
        }

        public void setNumber(int value)
        {
            number = value;
            string digits = System.Math.Abs((long)value).ToString();

            for (int slot = numbers.Length - 1, d = digits.Length - 1; slot >= 0; slot--, d--)
            {
                ObjectSequence seq = numbers[slot];
                if (d >= 0)
                {
                    seq.gameObject.SetActive(true);
                    seq.setCurrentChildIndex(digits[d] - '0');
                }
                else if (d == -1 && value < 0 && seq.transform.childCount > MINUS_CHILD)
                {
                    seq.gameObject.SetActive(true);
                    seq.setCurrentChildIndex(MINUS_CHILD);
                }
                else
                {
                    seq.setCurrentChildIndex(0);
                    seq.gameObject.SetActive(false);
                }
            }
        }
    }
}
