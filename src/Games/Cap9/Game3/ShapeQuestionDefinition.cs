/*
 * Serializable question entry: a shape kind and an accepted flag. When the flag is false,
 * LoadLevelData passes the entry's index to addBlock.
 */
using UnityEngine;

namespace Games.Cap9.Game3
{
    [System.Serializable]
    public class ShapeQuestionDefinition
    {
        public enum QuestionType
        {
            CERC,
            CILINDRU,
            CON,
            CUB,
            CUBOID,
            DREPTUNGHI,
            PATRAT,
            SFERA,
            TRIUNGHI
        }

        public QuestionType questionType;

        public bool accepted;
    }
}
