/*
 * Leaves ripple shades (PrefabLibrarySO.WaterCircleShade) on the water around its object: one now
 * and then while the object stays still, and a short wake each time the object's move behaviour
 * runs DoShadeEffect as it moves. Each shade grows and fades out where it appeared, in
 * ShadesContainer, which sits beside the object (under its controller) so that the shades do not
 * follow it. Disabled, it leaves no new shade (a frozen swimmer, a picked-up object), nor while its
 * object's sprite is faded out (its pool is not shown). Shades are a water effect: none while the
 * quality settings turn water effects off.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

[DisallowMultipleComponent]
public class WaterShadesController : MonoBehaviour
{
    [Tooltip("Seconds between two shades while the object stays still (0 : none)")]
    public float IdleShadesInterval = 3f;
    public float IdleShadeDuration = 2f;
    [Tooltip("Shades left along a move, one every DelayBetweenMoveShades seconds")]
    public int NbShadesPerMove = 2;
    public float DelayBetweenMoveShades = 0.15f;
    [Tooltip("A shade grows from the first to the second scale (times the prefab's scale)")]
    public float ShadeStartScale = 0.5f;
    public float ShadeEndScale = 1.5f;

    private GameObject _shadesContainer;
    private float _timeBeforeIdleShade;

    /// <summary>
    /// Holds the shades; made at first use, beside the object.
    /// </summary>
    public GameObject ShadesContainer
    {
        get
        {
            if (_shadesContainer == null)
            {
                _shadesContainer = new GameObject(name + " Shades");
                _shadesContainer.transform.SetParent(transform.parent, false);
                _shadesContainer.layer = gameObject.layer;
            }
            return _shadesContainer;
        }
    }

    private void OnEnable()
    {
        _timeBeforeIdleShade = IdleShadesInterval;
    }

    private void Update()
    {
        if (IdleShadesInterval > 0)
        {
            _timeBeforeIdleShade -= Time.deltaTime;
            if (_timeBeforeIdleShade <= 0)
            {
                _timeBeforeIdleShade = IdleShadesInterval;
                CreateShade(Quaternion.identity, IdleShadeDuration);
            }
        }
    }

    private void OnDestroy()
    {
        if (_shadesContainer != null)
        {
            Destroy(_shadesContainer);
        }
    }

    /// <summary>
    /// The wake of a move in the given direction: each shade lasts duration seconds.
    /// </summary>
    public IEnumerator DoShadeEffect(DirectionEnum direction, float duration = 1f)
    {
        Quaternion rotation = GameDataHelper.GetDefaultRotationFromDirection(direction);
        for (int i = 0; i < NbShadesPerMove; i++)
        {
            if (i > 0)
            {
                yield return new WaitForSeconds(DelayBetweenMoveShades);
            }
            if (!enabled)
            {
                yield break;
            }
            CreateShade(rotation, duration);
        }
        _timeBeforeIdleShade = IdleShadesInterval;
    }

    private void CreateShade(Quaternion rotation, float duration)
    {
        GameObject prefab = ScriptableObjectsManager.PrefabLibrary.WaterCircleShade;
        SpriteRenderer ownSprite = gameObject.GetComponentInChildren<SpriteRenderer>();
        if (prefab == null || !UserDataManager.UserPreferences.AreWaterEffectsEnabled || (ownSprite != null && ownSprite.GetAlpha() <= 0))
        {
            return;
        }

        GameObject shade = Instantiate(prefab);
        shade.name = prefab.name;
        shade.layer = ShadesContainer.layer;
        shade.transform.SetParent(ShadesContainer.transform, false);
        shade.transform.position = transform.position;
        shade.transform.rotation = rotation;

        Vector3 scale = shade.transform.localScale;
        shade.transform.localScale = scale * ShadeStartScale;
        shade.transform.DOScale(scale * ShadeEndScale, duration);

        SpriteRenderer spriteRenderer = shade.GetComponentInChildren<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            spriteRenderer.DOFade(0, duration);
        }
        Destroy(shade, duration);
    }
}
