/*
 * Gives the sprite of its object the frozen look: while the component is on the object, the
 * sprite is drawn with a copy of EffectsSO's freeze material, which lays the frozen texture over
 * it in the colour SetColor gives. Removing the component gives the sprite its own material back.
 */
using UnityEngine;

[DisallowMultipleComponent()]
[AddComponentMenu("⧫ Valrotra Lab ⧫/Frozen Effect")]
[RequireComponent(typeof(SpriteRenderer))]
public class FrozenEffect : MonoBehaviour
{
    private SpriteRenderer _spriteRenderer = null;
    private Material _defaultMaterial = null;

    private void Awake()
    {
        _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        _defaultMaterial = _spriteRenderer.sharedMaterial;
        SetColor(Color.white, true);
    }

    private void OnDestroy()
    {
        if (_spriteRenderer != null)
        {
            _spriteRenderer.sharedMaterial = _defaultMaterial;
        }
    }

    /// <summary>
    /// Colours the frozen look. Enabled, the frozen texture shows (FreezeMaterial); otherwise only
    /// the colour does (FreezeDisabledMaterial).
    /// </summary>
    public void SetColor(Color color, bool isEnabled)
    {
        EffectsSO effects = ScriptableObjectsManager.Effects;
        Material material = new Material(isEnabled ? effects.FreezeMaterial : effects.FreezeDisabledMaterial);
        material.SetTexture("_FrozenTex", effects.FrozenTexture);
        material.color = color;
        _spriteRenderer.sharedMaterial = material;
    }
}
