using System;
using System.Collections;
using System.Collections.Generic;
using EduUtils.GameUtil.RandomizerRules;

namespace EduUtils.GameUtil
{
    /// <summary>
    /// Draws ints in [min, max], or indexes into a collection, that its rule has not blocked; each
    /// draw is blocked in turn, so values do not repeat. With the pool empty it refills when asked
    /// to, and otherwise draws from the whole range.
    /// </summary>
    public class Randomizer
    {
        public IRandomizerRule<int> randomRule;

        private readonly int min;
        private readonly int max;
        private readonly bool resetWhenEmpty;

        public Randomizer(int min, int max) : this(min, max, false)
        {
        }

        public Randomizer(int min, int max, bool resetWhenEmpty)
        {
            this.min = min;
            this.max = max;
            this.resetWhenEmpty = resetWhenEmpty;
            randomRule = new UniqueRandom(min, max);
        }

        /// <summary>
        /// Draws indexes into the collection.
        /// </summary>
        public Randomizer(ICollection collection) : this(0, collection.Count - 1, false)
        {
        }

        public Randomizer(ICollection collection, bool resetWhenEmpty) : this(0, collection.Count - 1, resetWhenEmpty)
        {
        }

        public static Randomizer CreateRandomizer<R>(int min, int max) where R : IRandomizerRule<int>
        {
            return CreateRandomizer<R>(min, max, false);
        }

        public static Randomizer CreateRandomizer<R>(int min, int max, bool resetWhenEmpty) where R : IRandomizerRule<int>
        {
            Randomizer randomizer = new Randomizer(min, max, resetWhenEmpty);
            randomizer.randomRule = (R)Activator.CreateInstance(typeof(R), min, max);
            return randomizer;
        }

        public static Randomizer CreateRandomizer<R>(ICollection collection) where R : IRandomizerRule<int>
        {
            return CreateRandomizer<R>(0, collection.Count - 1, false);
        }

        public int getRandom()
        {
            return getRandom(resetWhenEmpty);
        }

        public int getRandom(bool resetWhenEmpty)
        {
            List<int> free = new List<int>();
            if (randomRule.hasNumbersLeft() || resetWhenEmpty)
            {
                if (!randomRule.hasNumbersLeft())
                    randomRule.Reset();
                for (int value = min; value <= max; value++)
                {
                    if (!randomRule.IsBlocked(value))
                        free.Add(value);
                }
            }

            // An empty pool with no reset, or a rule that blocks every value, draws from the whole
            // range; every value handed out is recorded as the rule's last block.
            int drawn = free.Count == 0 ? UnityEngine.Random.Range(min, max + 1) : free[UnityEngine.Random.Range(0, free.Count)];
            randomRule.addBlock(drawn);
            return drawn;
        }
    }
}
