/*
 * Drops z to convert to 2D and tests per-axis closeness.
 */
using UnityEngine;

public static class Vector3ExtensionMethods
{
    public static Vector2 ToVector2(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    public static bool IsNearby(this Vector3 v1, Vector3 v2, float threshold)
    {
        // Each axis is compared strictly, so threshold 0.5 with a 0.5 difference gives false.
        return (Mathf.Abs(v2.x - v1.x) < threshold && Mathf.Abs(v2.y - v1.y) < threshold && Mathf.Abs(v2.z - v1.z) < threshold);
    }
}
