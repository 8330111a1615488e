using EduUtils.Visual;
using UnityEngine;

namespace MathUtil
{
    /// <summary>
    /// Types a number of up to maxDigits digits from its keyboard while canType is on, and shows it
    /// on its display; DELETE and BACKSPACE take back the last digit, CLEAR all of them.
    /// </summary>
    public class MathNumberTyper : MonoBehaviour
    {
        public MathKeyboard keyboard;
        public ObjectSequenceNumberDisplay display;
        public int maxDigits = 2;
        public bool canType = true;

        private string typed = "";

        public int Value
        {
            get { return typed.Length == 0 ? 0 : int.Parse(typed); }
        }

        void Start()
        {
            keyboard.MathKeyPressed += KeyPressed;
        }

        public void Clear()
        {
            typed = "";
            Show();
        }

        private void KeyPressed(MathKeyType keyType, int keyValue, GameObject key)
        {
            if (!canType)
                return;

            if (keyType == MathKeyType.NUMBER && typed.Length < maxDigits)
                typed += keyValue;
            else if ((keyType == MathKeyType.DELETE || keyType == MathKeyType.BACKSPACE) && typed.Length > 0)
                typed = typed.Substring(0, typed.Length - 1);
            else if (keyType == MathKeyType.CLEAR)
                typed = "";
            Show();
        }

        private void Show()
        {
            if (display != null)
                display.setNumber(Value);
        }
    }
}
