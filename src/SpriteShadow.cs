/*
 * Builds a shadow for the host sprite: a black copy of its sprite, drawn one sorting order behind
 * it and parented to it. The shadow can also take a copy of the host's wind effect. Setup must run
 * first; it registers the component with a ShadowController, which then calls UpdateShadow to
 * place and fade the shadow. When environment effects are off, Setup creates nothing, so
 * UpdateShadow and OnDestroy do nothing.
 */
using UnityEngine;

[DisallowMultipleComponent()]
[AddComponentMenu("⧫ Valrotra Lab ⧫/Sprite Shadow")]
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteShadow : MonoBehaviour
{
    // =================================================================================
    // PRIVATE ATTRIBUTES
    // =================================================================================

    // Private attributes
    private GameObject _shadow;
    /// <summary>
    /// Renderer of the shadow child, not of the host; it stays null until Setup creates the shadow,
    /// which keeps UpdateShadow inert.
    /// </summary>
    private SpriteRenderer _shadowSpriteRenderer = null;

    // The shadow controller
    private ShadowController _shadowController = null;

    // -----------------------------------
    // Cached references
    // -----------------------------------

    private SpriteRenderer _gameObjectSpriteRenderer = null;

    // =================================================================================
    // METHODS
    // =================================================================================

    /// <summary>
    /// Setup this instance.
    /// </summary>
    public void Setup(ShadowController shadowController, bool forceDontUseWind = false)
    {
        // Nothing is created and no controller is registered when the preference is off; calling
        // Setup again later would create a second shadow child.
        if (UserDataManager.UserPreferences.AreEnvironementEffectsEnabled)
        {
            // Create shadow game object
            _gameObjectSpriteRenderer = gameObject.GetComponent<SpriteRenderer>();

            // Sorting order minus one places the shadow directly behind the host on the same
            // sorting layer.
            _shadow = GameDataHelper.CreateGameObjectWithSprite(_gameObjectSpriteRenderer.sprite, "Shadow", _gameObjectSpriteRenderer.sortingLayerName, _gameObjectSpriteRenderer.sortingOrder - 1);
            _shadow.transform.SetParent(transform);

            if (ScriptableObjectsManager.Settings != null)
            {
                _shadow.tag = ScriptableObjectsManager.Settings.ShadowTag;
            }

            // Identity rotation and unit scale make the child match the host's orientation and
            // size exactly.
            _shadow.transform.localRotation = Quaternion.identity;
            _shadow.transform.localScale = Vector3.one;

            _shadowSpriteRenderer = _shadow.GetComponent<SpriteRenderer>();

            // Wind
            if (!forceDontUseWind && ScriptableObjectsManager.Settings != null && ScriptableObjectsManager.Settings.ShadowsHaveWindEffect)
            {
                WindEffect windEffect = gameObject.GetComponent<WindEffect>();

                if (windEffect != null)
                {
                    // CopyFrom copies only the materials and auto-play settings, so the shadow's
                    // wave phases start from their defaults and it never uses AutoRandom.
                    WindEffect windEffectShadow = _shadow.AddComponent<WindEffect>();
                    windEffectShadow.CopyFrom(windEffect);

                    // Reset wind effect
                    _shadow.SetActive(false);
                    _shadow.SetActive(true);
                }
            }

            // Register shadow
            if (shadowController != null)
            {
                // The controller is kept only when registration happens, so OnDestroy unregisters
                // only what was registered.
                _shadowController = shadowController;
                _shadowController.RegisterShadow(this);
            }
        }
    }

    // =================================================================================
    // ACCESSORS
    // =================================================================================

    public GameObject Shadow { get { return _shadow; } }

    // =================================================================================
    // OVERRIDES
    // =================================================================================

    private void OnDestroy()
    {
        if (_shadowController != null)
        {
            _shadowController.UnregisterShadow(this);
        }
    }

    /// <summary>
    /// Updates the shadow.
    /// </summary>
    public void UpdateShadow(float strength, float offset, float angle)
    {
        if (_shadow != null && _shadowSpriteRenderer != null)
        {
            // Compute offset vector
            float angleRadians = (Mathf.Deg2Rad * (angle + transform.rotation.eulerAngles.z));

            // Example: angle 45, no host rotation and offset 0.1 give angleRadians of about 0.785
            // and a local position of about (0.0707, 0.0707, 0).
            _shadow.transform.localPosition = new Vector3(offset * Mathf.Cos(angleRadians), offset * Mathf.Sin(angleRadians), 0);

            // Setup shadow alpha
            float alpha = _gameObjectSpriteRenderer.GetAlpha() * strength;

            // Example: host alpha 0.8 and strength 0.5 give a pure black shadow with alpha 0.4.
            _shadowSpriteRenderer.color = new Color(0, 0, 0, alpha);
        }
    }
}
