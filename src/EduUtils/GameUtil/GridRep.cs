using EduUtils.Common;
using UnityEngine;

namespace EduUtils.GameUtil
{
    /// <summary>
    /// A grid of objects kept as rows; grid[i].elements is row i.
    /// </summary>
    [System.Serializable]
    public class GridRep
    {
        public MultiDimensionalArray<GameObject>[] rows;

        public int Length
        {
            get { return rows.Length; }
        }

        public MultiDimensionalArray<GameObject> this[int index]
        {
            get { return rows[index]; }
        }
    }
}
