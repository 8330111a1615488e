/*
 * Groups the grayscale effect, number display, resetter and sprite renderer of one answer lantern,
 * which LanternCalc and LanternCalcGame reach through these fields.
 */
using EduUtils.GameUtil;
using EduUtils.Visual;
using UnityEngine;

namespace Games.Cap8.Game1
{
    public class Lantern : MonoBehaviour
    {
        public _2dxFX_GrayScale effect;
        public ObjectSequenceNumberDisplay number;
        public ObjectResetter reseter;
        public SpriteRenderer sRenderer;
    }
}
