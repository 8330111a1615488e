/*
 * Shuffles arrays in place, shuffles lists through an array copy, and prints arrays as "[a, b]".
 */
using System.Collections.Generic;

namespace EduUtils.Common
{
    /// <summary>
    /// Shuffles and prints arrays and lists.
    /// </summary>
    public static class ArrayUtils
    {
        /// <summary>
        /// Swaps each slot from the last down to index 1 with a random slot at or before it;
        /// Random.Range excludes its int maximum, so i + 1 lets j equal i.
        /// </summary>
        public static void randomize<T>(ref T[] array)
        {
            for (int i = array.Length - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T swap = array[i];
                array[i] = array[j];
                array[j] = swap;
            }
        }

        public static void randomizeList<T>(ref List<T> list)
        {
            T[] array = list.ToArray();
            randomize(ref array);
            // The caller's variable is pointed at a new list, which is why the parameter is ref;
            // other references to the old list keep the old order.
            list = new List<T>(array);
        }

        public static string ArrayToString<T>(this T[] array)
        {
            return "[" + string.Join(", ", array) + "]";
        }
    }
}
