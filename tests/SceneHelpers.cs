using UnityEngine;
using Xunit;

// The stand-in engine is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Clasa2.Tests
{
    /// <summary>
    /// Builds a scene's objects in code, as the scene file would hold them, with blank placeholders for art.
    /// </summary>
    static class SceneHelpers
    {
        public static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent);
            go.transform.position = new Vector3(x, y, 0f);
            return go;
        }

        public static GameObject Sprite(string name, Transform parent = null, float x = 0f, float y = 0f)
        {
            GameObject go = Make(name, parent, x, y);
            go.AddComponent<SpriteRenderer>();
            return go;
        }

        // Inactive while it is built, so Awake reads the fields the scene would have set.
        public static T Build<T>(string name, System.Action<T> configure, Transform parent = null) where T : Component
        {
            GameObject go = Make(name, parent);
            go.SetActive(false);
            T component = go.AddComponent<T>();
            configure(component);
            go.SetActive(true);
            return component;
        }
    }
}
