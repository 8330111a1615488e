using System;
using EduUtils.Events;
using UnityEngine;

namespace MathUtil
{
    /// <summary>
    /// An on-screen keyboard whose keys are its children: a key named with a digit types that
    /// digit, any other key is named after its MathKeyType. A click on a key raises MathKeyPressed.
    /// </summary>
    public class MathKeyboard : MonoBehaviour
    {
        public delegate void MathKeyDelegate(MathKeyType keyType, int keyValue, GameObject key);

        public event MathKeyDelegate MathKeyPressed;

        void Start()
        {
            foreach (Transform key in transform)
                key.gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += KeyClicked;
        }

        private void KeyClicked(GameObject key, MouseEventType type)
        {
            if (type != MouseEventType.CLICK)
                return;

            if (int.TryParse(key.name, out int digit))
                MathKeyPressed?.Invoke(MathKeyType.NUMBER, digit, key);
            else if (Enum.TryParse(key.name, out MathKeyType keyType))
                MathKeyPressed?.Invoke(keyType, 0, key);
        }
    }
}
