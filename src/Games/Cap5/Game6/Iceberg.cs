/*
 * Groups one iceberg's two number displays and the sign between them, switches all three on or off
 * together, and reports Result as the product of the two shown numbers, e.g. 3 and 4 give 12.
 */
using EduUtils.Visual;
using UnityEngine;

namespace Games.Cap5.Game6
{
    public class Iceberg : MonoBehaviour
    {
        public ObjectSequenceNumberDisplay firstTerm;
        public ObjectSequenceNumberDisplay secondTerm;

        public GameObject plus;

        public void HideNumbers()
        {
            firstTerm.gameObject.SetActive(false);
            secondTerm.gameObject.SetActive(false);
            plus.SetActive(false);
        }

        public void ShowNumbers()
        {
            firstTerm.gameObject.SetActive(true);
            secondTerm.gameObject.SetActive(true);
            plus.SetActive(true);
        }

        public int Result
        {
            get
            {
                return firstTerm.currentNumber * secondTerm.currentNumber;
            }
        }
    }
}
