/*
 * Alpha follows |cos(π·t/blinkTime)| from the start of blinking: with blinkTime 0.5 it is opaque
 * at 0 s, clear at 0.25 s and opaque again at 0.5 s.
 */
using UnityEngine;

namespace EduUtils.Visual
{
    /// <summary>
    /// While blink is on, the renderer's alpha pulses; when it goes off, the renderer takes fullColor.
    /// </summary>
    public class Blinker : MonoBehaviour
    {
        public bool blink = false;
        public SpriteRenderer blinkerRenderer;
        public Color fullColor = Color.white;
        public float blinkTime = 0.5f;

        private bool wasBlinking = false;
        private float blinkStart;

        void Update()
        {
            if (blinkerRenderer == null)
                blinkerRenderer = GetComponent<SpriteRenderer>();

            if (blink)
            {
                // Restarting the clock on a blink's first frame makes every blink begin fully
                // opaque.
                if (!wasBlinking)
                    blinkStart = Time.time;
                Color c = fullColor;
                c.a = (float)System.Math.Abs(System.Math.Cos((Time.time - blinkStart) * System.Math.PI / blinkTime));
                blinkerRenderer.color = c;
            }
            else if (wasBlinking)
            {
                // Set once, on the frame blinking stops, so later colour changes made elsewhere
                // are kept.
                blinkerRenderer.color = fullColor;
            }
            wasBlinking = blink;
        }
    }
}
