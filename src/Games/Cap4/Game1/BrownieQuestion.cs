/*
 * Marks a game object with the question-word category that answers are checked against.
 */
using UnityEngine;

namespace Games.Cap4.Game1
{
    public class BrownieQuestion : MonoBehaviour
    {
        public enum Question
        {
            NONE,
            UNDE,
            CAND,
            CINE
        }

        public Question question;
    }
}
