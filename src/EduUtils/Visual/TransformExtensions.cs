using UnityEngine;

namespace EduUtils.Visual
{
    /// <summary>
    /// Shortcuts on transforms and sprite renderers.
    /// </summary>
    public static class TransformExtensions
    {
        public static void setX(this Transform t, float x)
        {
            t.position = new Vector3(x, t.position.y, t.position.z);
        }

        public static void setY(this Transform t, float y)
        {
            t.position = new Vector3(t.position.x, y, t.position.z);
        }

        /// <summary>
        /// The rotation about z, in degrees from 0 to 360.
        /// </summary>
        public static float get2DRotation(this Transform t)
        {
            return t.eulerAngles.z;
        }

        public static void set2DRotation(this Transform t, float z)
        {
            Vector3 angles = t.eulerAngles;
            t.eulerAngles = new Vector3(angles.x, angles.y, z);
        }

        /// <summary>
        /// The direct children, inactive ones included, in sibling order.
        /// </summary>
        public static GameObject[] GetChildrenAsGameObjects(this Transform t)
        {
            GameObject[] children = new GameObject[t.childCount];
            for (int i = 0; i < children.Length; i++)
                children[i] = t.GetChild(i).gameObject;
            return children;
        }

        /// <summary>
        /// Gives the renderer and every sprite below it, inactive ones included, this colour.
        /// </summary>
        public static void SetColorWithChildren(this SpriteRenderer r, Color color)
        {
            foreach (SpriteRenderer child in r.GetComponentsInChildren<SpriteRenderer>(true))
                child.color = color;
        }
    }
}
