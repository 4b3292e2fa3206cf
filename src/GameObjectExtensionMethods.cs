using UnityEngine;

public static class GameObjectExtensionMethods
{
    /// <summary>
    /// The component of type T, added when missing and ifNullCreate is set; null for a missing
    /// game object.
    /// </summary>
    public static T SafeGetComponent<T>(this GameObject go, bool ifNullCreate = false) where T : Component
    {
        if (go == null) return null;
        T component = go.GetComponent<T>();
        if (component == null && ifNullCreate)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    public static bool HasComponent<T>(this GameObject go) where T : Component
    {
        return go.GetComponent<T>() != null;
    }

    /// <summary>
    /// Destroys every child (at the end of the frame, as Destroy does).
    /// </summary>
    public static void DestroyChildren(this GameObject go)
    {
        foreach (Transform child in go.transform)
        {
            Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Puts the game object and all its children in the named layer.
    /// </summary>
    public static void SetLayer(this GameObject go, string layerName)
    {
        go.layer = LayerMask.NameToLayer(layerName);
        foreach (Transform child in go.transform)
        {
            child.gameObject.SetLayer(layerName);
        }
    }

    /// <summary>
    /// Draws the sprites of the game object and its children in the named sorting layer.
    /// </summary>
    public static void SetGameObjectSortingLayerRecursively(this GameObject go, string sortingLayerName)
    {
        foreach (SpriteRenderer spriteRenderer in go.GetComponentsInChildren<SpriteRenderer>())
        {
            spriteRenderer.sortingLayerName = sortingLayerName;
        }
    }
}
