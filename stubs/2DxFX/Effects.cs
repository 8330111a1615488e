// Stand-in for the 2DxFX sprite effects: components that hold the effect's amount; nothing is drawn.
using UnityEngine;

public class _2dxFX_GrayScale : MonoBehaviour
{
    // 1 is fully grey, 0 the sprite's own colours.
    public float _EffectAmount = 1f;
}

public class _2dxFX_AL_GrayScale : MonoBehaviour
{
}

public class _2dxFX_NewTeleportation : MonoBehaviour
{
    // 1 is teleported out (hidden), 0 fully shown.
    public float _Fade = 0f;
}
