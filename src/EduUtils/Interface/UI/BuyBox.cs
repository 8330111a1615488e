using UnityEngine;

namespace EduUtils.Interface.UI
{
    /// <summary>
    /// The purchase box: a question offering the full book, and a panel for a licence code.
    /// </summary>
    public class BuyBox : MonoBehaviour
    {
        public GameObject codePanel;
        public GameObject questionPanel;
    }
}
