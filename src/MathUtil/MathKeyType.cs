/*
 * Key kinds; MathKeyboard matches non-digit key object names against these names.
 */
namespace MathUtil
{
    public enum MathKeyType
    {
        NUMBER,
        DELETE,
        BACKSPACE,
        CLEAR,
        ADD,
        SUBTRACT,
        MULTIPLY,
        DIVIDE,
        EQUAL
    }
}
