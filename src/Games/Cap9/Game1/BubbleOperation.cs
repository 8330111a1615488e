/*
 * Component that carries a MathOperation value on a game object.
 */
using UnityEngine;
using MathUtil;

namespace Games.Cap9.Game1 {
    public class BubbleOperation : MonoBehaviour 
    {
        public MathOperation operation;
    }
}
