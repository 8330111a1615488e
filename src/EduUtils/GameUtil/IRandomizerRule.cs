namespace EduUtils.GameUtil
{
    /// <summary>
    /// Decides which values a Randomizer may still draw; every drawn value is blocked.
    /// </summary>
    public interface IRandomizerRule<T>
    {
        void Reset();
        bool IsBlocked(T value);
        void addBlock(T value);
        T getLastBlock();
        int getNumbersLeft();
        void removeBlock(T value);
        bool hasNumbersLeft();
    }
}
