using UnityEngine;

namespace EduUtils.Interface
{
    /// <summary>
    /// The map screen's own close button; a scene may use it in place of the default one.
    /// </summary>
    public class MapaGameCloseButton : MonoBehaviour
    {
    }
}
