namespace EduUtils.Common
{
    /// <summary>
    /// A serializable array of T; subclasses close it over a type so that arrays of arrays can be
    /// stored.
    /// </summary>
    [System.Serializable]
    public class MultiDimensionalArray<T>
    {
        public T[] elements;

        public MultiDimensionalArray(int size)
        {
            elements = new T[size];
        }
    }
}
