/*
 * Serializable level data for the water-lily game: a subclass that fixes the array element type,
 * and each entry's level and answer prefab pair.
 */
using EduUtils.Common;
using System;
using UnityEngine;

namespace Games.Cap9.Game2
{
    [Serializable]
    public class MultidimensionalShapeArray : MultiDimensionalArray<WaterlilyLevelDefintion>
    {
        public MultidimensionalShapeArray(int size) : base(size) { }
    }

    [Serializable]
    public class WaterlilyLevelDefintion
    {
        public GameObject levelPrefab;
        public GameObject answerPrefab;    
    }
}
