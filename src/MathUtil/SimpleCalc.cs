/*
 * Holds two whole-number terms and an operation, works out the result on demand, and reads a calc
 * from text or writes it back. Operations and signs are tied by position: symbols[i] is the sign
 * of MathOperation value i, for parsing and for ToString alike.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace MathUtil
{
    /// <summary>
    /// One calculation of two terms, such as 4*4=16; two calcs are equal when their terms and
    /// operation are.
    /// </summary>
    [System.Serializable]
    public class SimpleCalc
    {
        public enum ParseResult
        {
            OK,
            EMPTY,
            BAD_FORMAT,
            INEXACT_DIVISION
        }

        private static readonly string[] symbols = { "+", "-", "*", "/" };

        [SerializeField]
        private int firstTerm;
        [SerializeField]
        private int secondTerm;

        public MathOperation operation;

        public SimpleCalc(int firstTerm, int secondTerm, MathOperation operation)
        {
            this.firstTerm = firstTerm;
            this.secondTerm = secondTerm;
            this.operation = operation;
        }

        public int FirstTerm
        {
            get { return firstTerm; }
        }

        public int SecondTerm
        {
            get { return secondTerm; }
        }

        public int getResult()
        {
            switch (operation)
            {
                case MathOperation.SUBSTRACTION: return firstTerm - secondTerm;
                case MathOperation.MULTIPLICATION: return firstTerm * secondTerm;
                // Integer division: 7/2 gives 3, and a zero second term throws
                // DivideByZeroException.
                case MathOperation.DIVISION: return firstTerm / secondTerm;
                default: return firstTerm + secondTerm;
            }
        }

        /// <summary>
        /// Reads a calculation such as "50-8", optionally ending in "="; a bare number is not one.
        /// </summary>
        public static ParseResult FromString(string text, out SimpleCalc calc)
        {
            calc = null;
            if (string.IsNullOrEmpty(text))
                return ParseResult.EMPTY;

            // Digits only, so signs on terms, spaces and decimals give BAD_FORMAT; "50-8=" yields
            // the groups 50, - and 8.
            Match match = Regex.Match(text, @"^(\d+)([-+*/])(\d+)=?$");
            if (!match.Success)
                return ParseResult.BAD_FORMAT;

            // A digit run too long for an int makes int.Parse throw OverflowException rather than
            // return a result.
            int first = int.Parse(match.Groups[1].Value);
            MathOperation op = (MathOperation)System.Array.IndexOf(symbols, match.Groups[2].Value);
            int second = int.Parse(match.Groups[3].Value);
            // 8/0 and 7/2 both give INEXACT_DIVISION, checked before any division is done; 8/2
            // passes.
            if (op == MathOperation.DIVISION && (second == 0 || first % second != 0))
                return ParseResult.INEXACT_DIVISION;

            calc = new SimpleCalc(first, second, op);
            return ParseResult.OK;
        }

        public override bool Equals(object obj)
        {
            return obj is SimpleCalc other && other.firstTerm == firstTerm && other.secondTerm == secondTerm && other.operation == operation;
        }

        public override int GetHashCode()
        {
            // Built from the same three fields as Equals, so equal calcs hash alike in sets and
            // dictionaries.
            return System.HashCode.Combine(firstTerm, secondTerm, operation);
        }

        public override string ToString()
        {
            // 4*4 gives "4*4=16"; the result comes from getResult, so a zero divisor throws here
            // as well.
            return firstTerm + symbols[(int)operation] + secondTerm + "=" + getResult();
        }
    }
}
