/*
 * Lists a sentence's gaps, which PunctuationGame asks in array order.
 */
using UnityEngine;

namespace Games.Cap9.Game4
{
    public class PunctuationSentence : MonoBehaviour
    {
        public PunctuationPlaceHolder[] marks;
    }
}
