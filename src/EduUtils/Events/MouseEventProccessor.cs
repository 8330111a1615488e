using UnityEngine;

namespace EduUtils.Events
{
    /// <summary>
    /// Scene-wide mouse settings, made on first use and kept across scene loads.
    /// </summary>
    public class MouseEventProccessor : MonoBehaviour
    {
        private static MouseEventProccessor instance;

        /// <summary>
        /// Lets the ENTER and EXIT hover events through.
        /// </summary>
        public bool captureMouseMouveEvents = false;

        public static MouseEventProccessor Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("MouseEventProccessor").AddComponent<MouseEventProccessor>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }
    }
}
