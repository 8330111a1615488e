using EduUtils.Interface.Navigation;
using UnityEngine;

namespace EduUtils.Interface
{
    /// <summary>
    /// A game's close button: a click leaves the game for the scene it was opened from.
    /// </summary>
    public class GameCloseButton : MonoBehaviour
    {
        void OnMouseUpAsButton()
        {
            if (!Navigator.getInstance().isLoading)
                Navigator.getInstance().LoadLevel(Clasa2_DataHolder.lastSceneName);
        }
    }
}
