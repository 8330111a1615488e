using UnityEngine;

/// <summary>
/// Extensions on GameObject that the scripts use in every namespace.
/// </summary>
public static class GameObjectExtensions
{
    /// <summary>
    /// The object's component of type T, added when it has none.
    /// </summary>
    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        return component != null ? component : go.AddComponent<T>();
    }
}
