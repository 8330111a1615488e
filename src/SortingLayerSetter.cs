/*
 * Runs in edit mode as well. setSortingLayer walks this object and every descendant, inactive ones
 * included, and gives each SpriteRenderer the configured layer name and sorting order.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SortingLayerSetter : MonoBehaviour
{
    public int sortingOrder;
    public string layerName = "foreground1";

    public void setSortingLayer()
    {
        Debug.Log("Update layers called!");
        // The result includes this object's own Transform, so a SpriteRenderer on the root is
        // updated too.
        Transform[] children = GetComponentsInChildren<Transform>(true);
        foreach (var child in children)
        {
            var sRenderer = child.GetComponent<SpriteRenderer>();
            if (sRenderer)
            {
                sRenderer.sortingLayerName = layerName;
                sRenderer.sortingOrder = sortingOrder;
            }
        }
    }
}
