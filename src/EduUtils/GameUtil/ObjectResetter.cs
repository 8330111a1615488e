using System.Linq;
using UnityEngine;

namespace EduUtils.GameUtil
{
    /// <summary>
    /// Keeps an object's starting place, turn, size and sprite colours, taken when it wakes or on
    /// GetOriginal, and puts them back on DoReset.
    /// </summary>
    public class ObjectResetter : MonoBehaviour
    {
        private Vector3 position;
        private Quaternion rotation;
        private Vector3 scale;
        private SpriteRenderer[] renderers;
        private Color[] colors;

        void Awake()
        {
            GetOriginal();
        }

        public void GetOriginal()
        {
            position = transform.localPosition;
            rotation = transform.rotation;
            scale = transform.localScale;
            renderers = GetComponentsInChildren<SpriteRenderer>(true);
            colors = renderers.Select(r => r.color).ToArray();
        }

        public void DoReset()
        {
            transform.localPosition = position;
            transform.rotation = rotation;
            transform.localScale = scale;
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] != null)
                    renderers[i].color = colors[i];
            }
        }
    }
}
