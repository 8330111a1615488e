/*
 * A UI element that slides along local Y: Show moves it to pos_Y and Hide back to defaultY, each
 * over 0.5 seconds. DOKill first stops any running tween.
 */
using DG.Tweening;
using UnityEngine;

public class InterfaceUnit : MonoBehaviour
{
    public bool IsReady = false;
    public float pos_Y;
    public float defaultY;

    public void Show()
    {
        transform.DOKill();
        transform.DOLocalMoveY(pos_Y, 0.5f).SetEase(Ease.OutExpo);
    }

    public void Hide()
    {
        transform.DOKill();
        transform.DOLocalMoveY(defaultY, 0.5f).SetEase(Ease.OutBack);
    }
}
