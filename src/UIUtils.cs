using UnityEngine;

public static class UIUtils
{
    /// <summary>
    /// A copy of the prefab under parent, keeping its local placement and its active state; null
    /// for a null prefab.
    /// </summary>
    public static GameObject InstantiatePrefab(GameObject prefab, Transform parent)
    {
        if (prefab == null)
        {
            return null;
        }
        GameObject instance = Object.Instantiate(prefab);
        instance.transform.SetParent(parent, false);
        return instance;
    }

    /// <summary>Puts every renderer under root (sprites and particles) on the given sorting layer and order.</summary>
    public static void SetSpriteRenderLayerOnChildren(GameObject root, string sortingLayerName, int sortingOrder, bool includeInactive)
    {
        foreach (Renderer renderer in root.GetComponentsInChildren<Renderer>(includeInactive))
        {
            renderer.sortingLayerName = sortingLayerName;
            renderer.sortingOrder = sortingOrder;
        }
    }
}
