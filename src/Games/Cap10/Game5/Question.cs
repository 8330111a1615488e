/*
 * Bubble question that holds its number displays, and SetOffset moves the first or second display
 * left by posX.
 */
using EduUtils.Visual;
using UnityEngine;

namespace Games.Cap10.Game5 {

    public class Question : MonoBehaviour {
        public ObjectSequenceNumberDisplay[] numbers;
        public float posX = 0.3f;

        /// <summary>
        /// The shift is subtracted from the display's current local position, and the two-argument
        /// Vector3 sets z to 0.
        /// </summary>
        public void SetOffset(bool applyForFirstTerm, bool applyForSecondTerm) {
            if (applyForFirstTerm)
            {
                var pos = new Vector3(numbers[0].transform.localPosition.x - posX ,numbers[0].transform.localPosition.y);
                numbers[0].transform.localPosition = pos;
            }

            if (applyForSecondTerm)
            {
                var pos = new Vector3(numbers[1].transform.localPosition.x - posX, numbers[1].transform.localPosition.y);
                numbers[1].transform.localPosition = pos;
            }
        }
    }
}
