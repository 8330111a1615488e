// Stand-in for the Unity engine's orthographic camera: screen points map 1:1 to world points around the camera's place.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public static Camera main =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Camera>())
                .OrderBy(c => c.tag == "MainCamera" ? 0 : 1).FirstOrDefault(c => c.enabled);

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            new Vector3(position.x + transform.position.x, position.y + transform.position.y, position.z);
    }
}
