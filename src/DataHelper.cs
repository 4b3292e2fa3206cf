/*
 * Small number helpers: a linear remap of a value from one range to another, and a random sign.
 */
using UnityEngine;

public static class DataHelper
{
    /// <summary>
    /// Maps value from [fromMin, fromMax] to [toMin, toMax] linearly, without clamping; e.g.
    /// Map(0.1f, 0, 0.2f, 0.8f, 0) gives 0.4f.
    /// </summary>
    public static float Map(float value, float fromMin, float fromMax, float toMin, float toMax)
    {
        return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
    }

    /// <summary>
    /// -1 or 1, each half the time.
    /// </summary>
    public static int RandomSign
    {
        get { return Random.Range(0, 2) == 0 ? -1 : 1; }
    }
}
