using MathUtil;

namespace Games.Shared
{
    /// <summary>
    /// A generated calculation kept with its operation.
    /// </summary>
    [System.Serializable]
    public class TempCalc
    {
        public SimpleCalc calc;
        public MathOperation operation;
    }
}
