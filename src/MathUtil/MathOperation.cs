/*
 * Order matters: SimpleCalc maps each value to its sign by index.
 */
namespace MathUtil
{
    public enum MathOperation
    {
        ADDITION,
        SUBSTRACTION,
        MULTIPLICATION,
        DIVISION
    }
}
