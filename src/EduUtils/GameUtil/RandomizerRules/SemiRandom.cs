namespace EduUtils.GameUtil.RandomizerRules
{
    /// <summary>
    /// A rule that never runs out: it only keeps the last value from coming up twice in a row.
    /// </summary>
    public class SemiRandom : IRandomizerRule<int>
    {
        private readonly int count;
        private int lastBlock;
        private bool hasLast = false;

        public SemiRandom(int min, int max)
        {
            count = max - min + 1;
        }

        public void Reset()
        {
            hasLast = false;
        }

        public bool IsBlocked(int value)
        {
            return hasLast && value == lastBlock;
        }

        public void addBlock(int value)
        {
            lastBlock = value;
            hasLast = true;
        }

        public int getLastBlock()
        {
            return lastBlock;
        }

        public int getNumbersLeft()
        {
            return count;
        }

        public void removeBlock(int value)
        {
            if (value == lastBlock)
                hasLast = false;
        }

        public bool hasNumbersLeft()
        {
            return true;
        }
    }
}
