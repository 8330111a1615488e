/*
 * On Start, enables the default close button; the custom close button is left unchanged.
 */
using EduUtils.Interface;
using UnityEngine;

public class CloseButtonManager : MonoBehaviour
{
    public GameCloseButton defaultCloseButton;
    public MapaGameCloseButton customCloseButton;

    private void Start()
    {
        defaultCloseButton.enabled = true;
    }
}
