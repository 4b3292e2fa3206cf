/*
 * Holds inspector data for a water effect: two sprite prefabs plus the normal and highlighted tint
 * colors, with no behaviour of its own.
 */
using UnityEngine;

[DisallowMultipleComponent()]
[AddComponentMenu("⧫ Valrotra Lab ⧫/Water Effect")]
public class WaterEffect : MonoBehaviour
{
    // =================================================================================
    // ACCESSORS
    // =================================================================================

    // Prefab
    public GameObject HighlightSprite = null;
    public GameObject SelectableSprite = null;

    // Colors
    public Color DefaultColor = Color.white;
    public Color HighlightedColor = new Color32(212, 255, 189, 255);    // Light Green
}
