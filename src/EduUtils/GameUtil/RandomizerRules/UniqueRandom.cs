/*
 * Tracks blocked values in a set; the number of values left is the range size minus the size of
 * that set.
 */
using System.Collections.Generic;

namespace EduUtils.GameUtil.RandomizerRules
{
    /// <summary>
    /// The plain rule: a value once drawn or blocked is not drawn again until Reset.
    /// </summary>
    public class UniqueRandom : IRandomizerRule<int>
    {
        private readonly HashSet<int> blocked = new HashSet<int>();
        private readonly int count;
        private int lastBlock;

        public UniqueRandom(int min, int max)
        {
            // For min 3 and max 7, the count is 5.
            count = max - min + 1;
        }

        public void Reset()
        {
            blocked.Clear();
        }

        public bool IsBlocked(int value)
        {
            return blocked.Contains(value);
        }

        public void addBlock(int value)
        {
            // HashSet ignores a value that is already present, so blocking it twice counts once,
            // though lastBlock still updates.
            blocked.Add(value);
            lastBlock = value;
        }

        public int getLastBlock()
        {
            return lastBlock;
        }

        public int getNumbersLeft()
        {
            return count - blocked.Count;
        }

        public void removeBlock(int value)
        {
            blocked.Remove(value);
        }

        public bool hasNumbersLeft()
        {
            // Becomes false once every value in the range is blocked; Randomizer then resets or
            // draws from the whole range.
            return getNumbersLeft() > 0;
        }
    }
}
