namespace MathUtil
{
    /// <summary>
    /// The whole numbers from min to max, both included.
    /// </summary>
    [System.Serializable]
    public class NumberRange
    {
        public int min;
        public int max;

        public NumberRange(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        public bool Contains(int value)
        {
            return value >= min && value <= max;
        }
    }
}
