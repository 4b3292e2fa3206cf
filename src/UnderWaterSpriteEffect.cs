/*
 * Runs a randomised underwater wobble on the sprite. Each cycle builds four DOTween sequences that
 * run in parallel: alpha between two levels, local X and Y swings around the parent origin, and a
 * scale out and back. Every step's duration is scaled by a random factor. The coroutine waits on
 * all four sequences before building the next cycle. Optionally, the alpha follows another
 * sprite's current alpha.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

[DisallowMultipleComponent()]
[AddComponentMenu("⧫ Valrotra Lab ⧫/Under Water Sprite Effect")]
[RequireComponent(typeof(SpriteRenderer))]
public class UnderWaterSpriteEffect : MonoBehaviour
{
    // =================================================================================
    // ACCESSORS
    // =================================================================================

    [Range(0.0f, 0.2f)]
    public float MoveY = 0.0f;

    /// <summary>
    /// When set, this sprite's alpha, read at the start of each cycle, multiplies MinAlpha and
    /// MaxAlpha; at 0.5 the defaults give 0.35 to 0.45.
    /// </summary>
    [Header("Alpha")]
    public SpriteRenderer AlphaBasedOnSprite = null;

    // =================================================================================
    // PRIVATE ATTRIBUTES
    // =================================================================================

    // Private attributes
    private SpriteRenderer _spriteRenderer = null;
    private IEnumerator _cycleEffect = null;

    /// <summary>
    /// Absolute local X targets: the sprite goes to -MoveX and then to +MoveX, so it swings around
    /// the parent's origin rather than around where it was placed.
    /// </summary>
    [Header("Move")]
    [Range(0.0f, 0.2f)]
    public float MoveX = 0.024f;
    [Range(0.0f, 1.5f)]
    public float MoveDuration = 1.363f;
    /// <summary>
    /// Each step lasts duration × (1 + r), with r random in [-factor, factor]; the defaults 1.363
    /// and 0.3 give about 0.954 to 1.772 seconds.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float MoveDurationRandomFactor = 0.3f;

    // Scale
    [Header("Scale")]
    [Range(0.5f, 1.5f)]
    public float Scale = 1.0f;
    /// <summary>
    /// The scale goes to Scale and then back to exactly 1, so any scale the object had before is
    /// replaced.
    /// </summary>
    [Range(0.0f, 1.5f)]
    public float ScaleDuration = 1.5f;
    [Range(0.0f, 1.0f)]
    public float ScaleDurationRandomFactor = 0.3f;

    // Color
    [Range(0.0f, 1.0f)]
    public float MinAlpha = 0.7f;
    [Range(0.0f, 1.0f)]
    public float MaxAlpha = 0.9f;
    [Range(0.0f, 1.5f)]
    public float AlphaDuration = 1.0f;
    [Range(0.0f, 1.0f)]
    public float AlphaDurationRandomFactor = 0.3f;

    // =================================================================================
    // OVERRIDES
    // =================================================================================

    // Use this for initialization
    private void Start()
    {
        // Fetched in Start, before the coroutine, because every cycle reads and tweens this
        // renderer.
        _spriteRenderer = gameObject.SafeGetComponent<SpriteRenderer>();

        StartCoroutine(_cycleEffect = CycleEffect());
    }

    // Start runs once: once it has run, each enable starts the cycle again, in place of the one a
    // disable ended or is about to end.
    private void OnEnable()
    {
        if (_spriteRenderer != null)
        {
            StopCoroutine(_cycleEffect);
            StartCoroutine(_cycleEffect = CycleEffect());
        }
    }

    private void OnDestroy()
    {
        if (_cycleEffect != null)
        {
            StopCoroutine(_cycleEffect);
        }
    }

    // =================================================================================
    // PRIVATE METHODS
    // =================================================================================

    private IEnumerator CycleEffect()
    {
        // Checked once per cycle only, so a disabled component still finishes the cycle it is in.
        while (this.isActiveAndEnabled)
        {
            float mainAlpha = 1;

            if (AlphaBasedOnSprite != null)
            {
                mainAlpha = AlphaBasedOnSprite.GetAlpha();
            }

            // -------------------------------
            // Alpha
            // -------------------------------

            Sequence alphaSequence = DOTween.Sequence();

            // Both targets copy the current RGB and change only alpha, so the tint is kept.
            Color minColor = _spriteRenderer.color;
            minColor.a = MinAlpha * mainAlpha;

            Color maxColor = _spriteRenderer.color;
            maxColor.a = MaxAlpha * mainAlpha;

            // Blendable color tweens add their change to the color instead of overwriting it, so
            // they can coexist with other color tweens on this renderer.
            alphaSequence.Append(_spriteRenderer.DOBlendableColor(minColor, AlphaDuration * (1 + UnityEngine.Random.Range(-AlphaDurationRandomFactor, AlphaDurationRandomFactor))));
            alphaSequence.Append(_spriteRenderer.DOBlendableColor(maxColor, AlphaDuration * (1 + UnityEngine.Random.Range(-AlphaDurationRandomFactor, AlphaDurationRandomFactor))));

            // -------------------------------
            // Move
            // -------------------------------

            Sequence moveXSequence = DOTween.Sequence();

            moveXSequence.Append(this.transform.DOLocalMoveX(-MoveX, MoveDuration * (1 + UnityEngine.Random.Range(-MoveDurationRandomFactor, MoveDurationRandomFactor))));
            moveXSequence.Append(this.transform.DOLocalMoveX(MoveX, MoveDuration * (1 + UnityEngine.Random.Range(-MoveDurationRandomFactor, MoveDurationRandomFactor))));
            
            Sequence moveYSequence = DOTween.Sequence();

            // With MoveY at its default of 0, both steps target y = 0, so the sprite is held at
            // local y 0.
            moveYSequence.Append(this.transform.DOLocalMoveY(-MoveY, MoveDuration * (1 + UnityEngine.Random.Range(-MoveDurationRandomFactor, MoveDurationRandomFactor))));
            moveYSequence.Append(this.transform.DOLocalMoveY(MoveY, MoveDuration * (1 + UnityEngine.Random.Range(-MoveDurationRandomFactor, MoveDurationRandomFactor))));

            // -------------------------------
            // Scale
            // -------------------------------

            Sequence scaleSequence = DOTween.Sequence();
            
            // The float overload scales all three axes uniformly.
            scaleSequence.Append(this.transform.DOScale(Scale, ScaleDuration * (1 + UnityEngine.Random.Range(-ScaleDurationRandomFactor, ScaleDurationRandomFactor))));
            scaleSequence.Append(this.transform.DOScale(1, ScaleDuration * (1 + UnityEngine.Random.Range(-ScaleDurationRandomFactor, ScaleDurationRandomFactor))));

            // Wait for cycle to complete
            yield return moveXSequence.WaitForCompletion();
            // The waits run in turn, so the next cycle starts only after each of the four
            // sequences has been waited on.
            yield return moveYSequence.WaitForCompletion();
            yield return scaleSequence.WaitForCompletion();
            yield return alphaSequence.WaitForCompletion();
        }
    }
}
