// Stand-in for the Unity engine's Transform: a hierarchy with local position, rotation and scale, and world values computed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds a tree of transforms with local position, rotation and scale, composes world values
    /// through the parents, and can keep world values when a transform is reparented.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPos = Vector3.zero;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }

        public Vector3 position
        {
            get => parentTransform == null ? localPos : parentTransform.ToWorld(localPos);
            set => localPos = parentTransform == null ? value : parentTransform.ToLocal(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRot : Quaternion.Mul(parentTransform.rotation, localRot);
            set => localRot = parentTransform == null ? value : Quaternion.Mul(Quaternion.Inverse(parentTransform.rotation), value);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.FromEuler(value);
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = LossyScale;
            Engine.ChangeActivation(gameObject, () =>
            {
                parentTransform?.children.Remove(this);
                parentTransform = newParent;
                newParent?.children.Add(this);
            });
            if (!worldPositionStays) return;
            position = worldPos;
            rotation = worldRot;
            Vector3 parentScale = newParent == null ? Vector3.one : newParent.LossyScale;
            localScl = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// This stub matches only direct children by exact name, whereas Unity's Transform.Find
        /// also accepts a slash-separated path to reach deeper descendants.
        /// </summary>
        public Transform Find(string n)
        {
            foreach (Transform child in children)
                if (child.name == n) return child;
            return null;
        }

        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        internal Transform Root => parentTransform == null ? this : parentTransform.Root;

        internal Vector3 LossyScale => parentTransform == null ? localScl : Vector3.Scale(parentTransform.LossyScale, localScl);

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in children.ToArray())
                foreach (Transform t in child.SelfAndDescendants())
                    yield return t;
        }

        // A point in this transform's local space, given in its parent's (or the world's) space.
        Vector3 ToWorld(Vector3 local)
        {
            Vector3 inParent = Vector3.Add(localPos, Quaternion.Rotate(localRot, Vector3.Scale(localScl, local)));
            return parentTransform == null ? inParent : parentTransform.ToWorld(inParent);
        }

        Vector3 ToLocal(Vector3 world)
        {
            Vector3 inParent = parentTransform == null ? world : parentTransform.ToLocal(world);
            Vector3 v = Quaternion.Rotate(Quaternion.Inverse(localRot), Vector3.Sub(inParent, localPos));
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;
    }
}
