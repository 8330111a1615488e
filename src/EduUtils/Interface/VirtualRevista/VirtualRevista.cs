using System;
using UnityEngine;
using UnityEngine.UI;

namespace EduUtils.Interface.VirtualRevista
{
    /// <summary>
    /// The book's page viewer: LoadPage shows a page and raises PageChanged; pageNumberField is the
    /// page number box that its callers keep.
    /// </summary>
    public class VirtualRevista : MonoBehaviour
    {
        public InputField pageNumberField;
        public int maxPageToDisplayInDemo;
        public bool BlockPreview = false;

        public event Action<int> PageChanged;
        public event Action<bool> DetailedViewEnabled;

        public void LoadPage(int page)
        {
            PageChanged?.Invoke(page);
        }
    }
}
