using System.Collections.Generic;
using UnityEngine;

namespace MathUtil
{
    /// <summary>
    /// Makes calculations with the operations switched on, terms and result in their ranges, and
    /// carrying or borrowing over ten ("trecere") allowed, required or ruled out. Configure takes
    /// the operation switches; a calc asked with GenerateCalc(true) does not come again.
    /// </summary>
    [System.Serializable]
    public class SimpleCalcGenerator
    {
        public static class Operation
        {
            public const MathOperation ADDITION = MathOperation.ADDITION;
        }

        private const int MAX_TRIES = 10000;

        public bool useAddition = true;
        public bool useSubstraction = false;
        public bool useMultiplication = false;
        public bool useDivision = false;
        public bool canHaveTrecere = false;
        public bool mustHaveTrecere = false;
        public NumberRange firstTermRange = new NumberRange(0, 100);
        public NumberRange secondTermRange = new NumberRange(0, 100);
        public NumberRange resultRange = new NumberRange(0, 100);

        private readonly List<MathOperation> operations = new List<MathOperation>();
        private readonly List<SimpleCalc> askedCalcs = new List<SimpleCalc>();

        public void Configure()
        {
            operations.Clear();
            if (useAddition)
                operations.Add(MathOperation.ADDITION);
            if (useSubstraction)
                operations.Add(MathOperation.SUBSTRACTION);
            if (useMultiplication)
                operations.Add(MathOperation.MULTIPLICATION);
            if (useDivision)
                operations.Add(MathOperation.DIVISION);
        }

        /// <summary>
        /// A new calc; with ask true it is one not asked before, and it is remembered. When no such
        /// calc can be found a repeat is given.
        /// </summary>
        public SimpleCalc GenerateCalc(bool ask = true)
        {
            if (operations.Count == 0)
                Configure();

            SimpleCalc calc = null;
            for (int i = 0; i < MAX_TRIES; i++)
            {
                SimpleCalc candidate = RandomCalc();
                if (candidate == null || !Fits(candidate))
                    continue;
                calc = candidate;
                if (!ask || !askedCalcs.Contains(candidate))
                    break;
            }

            if (calc != null && ask)
                askedCalcs.Add(calc);
            return calc;
        }

        /// <summary>
        /// Up to count different numbers within range, as near to value as they come, value itself
        /// left out, in random order.
        /// </summary>
        public static List<int> GenerateCloseNumbers(int value, NumberRange range, int count)
        {
            List<int> close = new List<int>();
            for (int distance = 1; close.Count < count && distance <= System.Math.Max(value - range.min, range.max - value); distance++)
            {
                List<int> ring = new List<int>();
                if (range.Contains(value - distance))
                    ring.Add(value - distance);
                if (range.Contains(value + distance))
                    ring.Add(value + distance);
                while (ring.Count > 0 && close.Count < count)
                {
                    int pick = Random.Range(0, ring.Count);
                    close.Add(ring[pick]);
                    ring.RemoveAt(pick);
                }
            }
            EduUtils.Common.ArrayUtils.randomizeList(ref close);
            return close;
        }

        private SimpleCalc RandomCalc()
        {
            MathOperation op = operations[Random.Range(0, operations.Count)];
            if (op == MathOperation.DIVISION)
            {
                // A division is drawn as its multiplication, so it always comes out exact.
                int divisor = Random.Range(System.Math.Max(secondTermRange.min, 1), secondTermRange.max + 1);
                int quotient = Random.Range(resultRange.min, resultRange.max + 1);
                return divisor == 0 ? null : new SimpleCalc(divisor * quotient, divisor, op);
            }
            int first = Random.Range(firstTermRange.min, firstTermRange.max + 1);
            int second = Random.Range(secondTermRange.min, secondTermRange.max + 1);
            return new SimpleCalc(first, second, op);
        }

        private bool Fits(SimpleCalc calc)
        {
            if (!firstTermRange.Contains(calc.FirstTerm) || !secondTermRange.Contains(calc.SecondTerm) || !resultRange.Contains(calc.getResult()))
                return false;
            if (calc.operation == MathOperation.MULTIPLICATION || calc.operation == MathOperation.DIVISION)
                return true;

            bool trecere = HasTrecere(calc);
            if (mustHaveTrecere)
                return trecere;
            return canHaveTrecere || !trecere;
        }

        /// <summary>
        /// A sum whose units pass ten, or a difference that borrows from the tens.
        /// </summary>
        private static bool HasTrecere(SimpleCalc calc)
        {
            if (calc.operation == MathOperation.ADDITION)
                return calc.FirstTerm % 10 + calc.SecondTerm % 10 >= 10;
            return calc.FirstTerm % 10 < calc.SecondTerm % 10;
        }
    }
}
