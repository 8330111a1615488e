using UnityEngine;

namespace EduUtils
{
    /// <summary>
    /// The scene's camera, reachable through Instance so that games can move it.
    /// </summary>
    public class EDUCam : MonoBehaviour
    {
        public static EDUCam Instance { get; private set; }

        void Awake()
        {
            Instance = this;
        }
    }
}
