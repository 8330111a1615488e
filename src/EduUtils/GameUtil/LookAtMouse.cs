using UnityEngine;

namespace EduUtils.GameUtil
{
    /// <summary>
    /// Turns the object about z so that its up side points at a target: the mouse every frame while
    /// AutoLook is on, or an object once through LookAtObject. Pointing straight up is 0 degrees.
    /// </summary>
    public class LookAtMouse : MonoBehaviour
    {
        public bool AutoLook = false;

        void Update()
        {
            if (AutoLook)
                LookAt(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        }

        public void LookAtObject(GameObject target)
        {
            LookAt(target.transform.position);
        }

        private void LookAt(Vector3 point)
        {
            Vector3 from = transform.position;
            float angle = (float)(System.Math.Atan2(point.y - from.y, point.x - from.x) * 180.0 / System.Math.PI) - 90f;
            transform.eulerAngles = new Vector3(0f, 0f, angle);
        }
    }
}
