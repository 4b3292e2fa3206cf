/*
 * Animates a wind shader on the sprite. While environment effects are enabled, each frame applies
 * Material and advances two wave phases into its _WaveTimeX and _WaveTimeY properties; otherwise
 * it applies DefaultMaterial. Writes go to sharedMaterial, so every renderer using that material
 * sees the values written last. OnDisable zeroes the phases and restores DefaultMaterial. CopyFrom
 * lets another object reuse the same setup.
 */
using UnityEngine;

[DisallowMultipleComponent()]
[AddComponentMenu("⧫ Valrotra Lab ⧫/Wind Effect")]
public class WindEffect : MonoBehaviour
{
    // =================================================================================
    // ACCESSORS
    // =================================================================================

    public Material Material = null;
    public Material DefaultMaterial = null;

    /// <summary>
    /// The phase runs from 0 to about 2π radians and resets to 0 once it passes 6.28.
    /// </summary>
    [Range(0.0f, 6.28f)]
    public float WaveTimeX = 0.0f;
    [Range(0.0f, 6.28f)]
    public float WaveTimeY = 0.0f;

    public bool AutoPlayWaveX = false;
    [ConditionalHide("AutoPlayWaveX")]
    public float AutoPlaySpeedX = 5.0f;

    public bool AutoPlayWaveY = false;
    [ConditionalHide("AutoPlayWaveY")]
    public float AutoPlaySpeedY = 5.0f;

    public bool AutoRandom = false;
    [ConditionalHide("AutoRandom")]
    public float AutoRandomRange = 10.0f;

    // -----------------------------------
    // Cached references
    // -----------------------------------

    private SpriteRenderer _spriteRenderer = null;

    // =================================================================================
    // OVERRIDES
    // =================================================================================

    private void Awake()
    {
        _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        if (UserDataManager.UserPreferences.AreEnvironementEffectsEnabled)
        {
            _spriteRenderer.sharedMaterial = Material;

            // Compute ratio
            float ratio;

            if (AutoRandom)
            {
                // Example: with a range of 10, the step multiplier varies each frame between 0.2
                // and 2 times the frame time.
                ratio = (Random.Range(1.0f, AutoRandomRange) / 5.0f) * Time.deltaTime;
            }
            else
            {
                ratio = Time.deltaTime;
            }

            // Auto play
            if (AutoPlayWaveX)
            {
                // Example: a speed of 5 at 30 fps adds about 0.167 per frame, so the phase wraps
                // after about 38 frames.
                WaveTimeX += AutoPlaySpeedX * ratio;
            }

            if (AutoPlayWaveY)
            {
                WaveTimeY += AutoPlaySpeedY * ratio;
            }

            // The phase resets to 0 instead of subtracting 6.28, so any overshoot is dropped.
            if (WaveTimeX > 6.28f)
            {
                WaveTimeX = 0;
            }
            if (WaveTimeY > 6.28f)
            {
                WaveTimeY = 0;
            }

            _spriteRenderer.sharedMaterial.SetFloat("_WaveTimeX", WaveTimeX);
            _spriteRenderer.sharedMaterial.SetFloat("_WaveTimeY", WaveTimeY);
        }
        else
        {
            _spriteRenderer.sharedMaterial = DefaultMaterial;
        }
    }

    private void OnDisable()
    {
        if (_spriteRenderer != null && _spriteRenderer.sharedMaterial != null)
        {
            // The phases are zeroed only when this component's Material is the one applied, so
            // DefaultMaterial's properties are never touched.
            if (_spriteRenderer.sharedMaterial == Material)
            {
                _spriteRenderer.sharedMaterial.SetFloat("_WaveTimeX", 0.0f);
                _spriteRenderer.sharedMaterial.SetFloat("_WaveTimeY", 0.0f);
            }

            _spriteRenderer.sharedMaterial = DefaultMaterial;
        }
    }

    // =================================================================================
    // METHODS
    // =================================================================================

    public void CopyFrom(WindEffect fx)
    {
        // Wave phases and the AutoRandom settings are not copied.
        Material = fx.Material;
        DefaultMaterial = fx.DefaultMaterial;
        AutoPlaySpeedX = fx.AutoPlaySpeedX;
        AutoPlaySpeedY = fx.AutoPlaySpeedY;
        AutoPlayWaveX = fx.AutoPlayWaveX;
        AutoPlayWaveY = fx.AutoPlayWaveY;
    }
}
