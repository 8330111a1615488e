using UnityEngine;

namespace EduUtils.Visual
{
    /// <summary>
    /// Shows one of its direct children at a time. The children are read from the hierarchy on every
    /// use, so a sequence works on a prefab, inactive or disabled, before any Awake.
    /// </summary>
    public class ObjectSequence : MonoBehaviour
    {
        [SerializeField]
        private uint currentChildIndex = 0;

        public GameObject[] children
        {
            get
            {
                GameObject[] result = new GameObject[transform.childCount];
                for (int i = 0; i < result.Length; i++)
                    result[i] = transform.GetChild(i).gameObject;
                return result;
            }
        }

        public uint CurrentChildIndex
        {
            get { return currentChildIndex; }
        }

        public GameObject CurrentChild
        {
            get { return currentChildIndex < transform.childCount ? transform.GetChild((int)currentChildIndex).gameObject : null; }
        }

        /// <summary>
        /// Shows child index and hides the others; an index with no child hides them all and keeps
        /// the current index.
        /// </summary>
        public void setCurrentChildIndex(int index)
        {
            GameObject[] all = children;
            for (int i = 0; i < all.Length; i++)
                all[i].SetActive(i == index);

            if (index >= 0 && index < all.Length)
                currentChildIndex = (uint)index;
        }

        public void setCurrentChildIndex(uint index)
        {
            setCurrentChildIndex((int)index);
        }

        public void setRandomCurrentChildIndex()
        {
            setCurrentChildIndex(Random.Range(0, transform.childCount));
        }

        public T GetCurrentSavedComponent<T>() where T : Component
        {
            GameObject current = CurrentChild;
            return current != null ? current.GetComponent<T>() : null;
        }

        public T GetSavedComponentAt<T>(int index) where T : Component
        {
            return transform.GetChild(index).GetComponent<T>();
        }
    }
}
