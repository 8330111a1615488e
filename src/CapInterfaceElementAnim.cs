/*
 * On Awake, slides the element from world y -9 up to its own Y position, after a random delay of
 * 0.1 to 0.5 seconds. It then marks itself ready through IsReady.
 */
using DG.Tweening;
using UnityEngine;

public class CapInterfaceElementAnim : InterfaceUnit
{
    public Transform elementTransform;
    public float animDuration;
    public Ease animEase;

    float y;

    public void Awake()
    {
        if (elementTransform == null)
            elementTransform = transform;

        y = elementTransform.position.y;
        // From with setImmediately true places the element at y -9 at once, and the tween then
        // moves it back to the Y captured just above.
        elementTransform.DOMoveY(y, animDuration)
            .SetEase(animEase)
            .From(-9f, true, false)
            .SetDelay(Random.Range(0.1f, 0.5f))
            .OnComplete(() =>
            {
                IsReady = true;
            });
    }
}
