/*
 * Holds a shape's two number displays, collected from its children in Awake, and the operation and
 * calculation the game assigns to it.
 */
using EduUtils.Visual;
using MathUtil;
using UnityEngine;

namespace Games.Cap9.Game1
{
    public class Shape : MonoBehaviour
    {
        public ObjectSequenceNumberDisplay[] shapeNumbers;
        public MathUtil.MathOperation operationType;
        public SimpleCalc shapeCalc;

        public void Awake()
        {
            shapeNumbers = GetComponentsInChildren<ObjectSequenceNumberDisplay>();
        }
    }
}
