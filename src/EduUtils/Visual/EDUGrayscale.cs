using UnityEngine;

namespace EduUtils.Visual
{
    /// <summary>
    /// Greys out the sprites below it: Intensity 1 is fully grey, 0 their own colours.
    /// </summary>
    public class EDUGrayscale : MonoBehaviour
    {
        public float Intensity = 0f;
    }
}
