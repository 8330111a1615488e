/*
 * Keeps one punctuation sign and shows it through signSequence.
 */
using EduUtils.Visual;
using UnityEngine;

namespace Games.Cap9.Game4
{
    public class PunctuationPlaceHolder : MonoBehaviour
    {
        private string[] signs = new string[] {
            "-", ":", ",", ".", "!", "?" 
        };

        public ObjectSequence symbol;
        public ObjectSequence signSequence;

        public string sign;

        /// <summary>
        /// Accepts only the six listed signs and throws on any other. The sign's position in the
        /// list picks the child, so ! shows child 4.
        /// </summary>
        public void setSign(string c)
        {
            if (System.Array.IndexOf(signs, c) == -1)
            {
                throw new System.Exception("Invalid sign");
            }

            sign = c;

            signSequence.setCurrentChildIndex(System.Array.IndexOf(signs, c));
        }

        /// <summary>
        /// Re-applies and validates the sign set in the inspector.
        /// </summary>
        public void enforceSign()
        {
            setSign(sign);
        }
    }
}
