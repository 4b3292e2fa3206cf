/*
 * Base for the per-entity visuals that effect behaviours switch on and off: each Apply/Withdraw
 * pair adds or removes something on the ReceiverSprite child and plays a matching sound. Freeze
 * adds a FrozenEffect component to the sprite and disables any WaterShadesController until
 * withdrawn. Speed parents an instantiated particle prefab under the sprite. Each Apply keeps what
 * it created in a field so the matching Withdraw can remove it, so calls are expected to alternate
 * Apply then Withdraw.
 */
using UnityEngine;

public abstract class AbstractMolusEffectReceiverBaseVisualBehaviour : MonoBehaviour
{
    [Tooltip("Sprite on which effects will apply")]
    [SerializeField] protected GameObject _receiverSprite;

    protected FrozenEffect _effectFreezeOnReceiver;
    protected GameObject _speedParticleSystem;

    public GameObject ReceiverSprite { get { return _receiverSprite; } }

    public Color FrozenEffectColor = new Color(1f, 0.25f, 0.1f, 0.85f);



    protected virtual void OnDestroy()
    {
        _receiverSprite = null;
    }

    void Start()
    {
        // Validation runs at Start, so a missing sprite fails as soon as the object starts, not at
        // the first effect.
        CheckRulesConsistency();
    }

    protected virtual void CheckRulesConsistency()
    {
        // Throws when ReceiverSprite is unassigned or has no SpriteRenderer, since every effect
        // below works on that sprite.
        if (ReceiverSprite == null || !ReceiverSprite.HasComponent<SpriteRenderer>())
        {
            throw new System.Exception("RULE CONSISTENCY VIOLATION : A MolusEffectReceiverBehaviour cannot have a NULL ReceiverSprite or a ReceiverSprite without SpriteRenderer component. Incriminated :" + gameObject.name);
        }
    }

    public virtual void ApplyVisualEffectFreezeOnReceiver(GameView gameView)
    {
        // Withdraw destroys only the component stored here, so Apply and Withdraw are expected to
        // alternate.
        _effectFreezeOnReceiver = ReceiverSprite.AddComponent<FrozenEffect>();

        WaterShadesController waterShadesController = gameObject.SafeGetComponent<WaterShadesController>(true);
        if (waterShadesController != null)
        {
            waterShadesController.enabled = false;
        }

        gameView.SoundManager.PlayFreezeSound();
    }

    public virtual void WithdrawVisualEffectFreezeFromReceiver()
    {
        if (_effectFreezeOnReceiver != null)
        {
            // DestroyImmediate removes the component at once rather than at the end of the frame,
            // and the field is cleared so a second Withdraw does nothing.
            DestroyImmediate(_effectFreezeOnReceiver);
            _effectFreezeOnReceiver = null;
        }

        WaterShadesController waterShadesController = gameObject.SafeGetComponent<WaterShadesController>(true);
        if (waterShadesController != null)
        {
            waterShadesController.enabled = true;
        }
    }

    public virtual void ApplyVisualEffectSpeedOnReceiver(GameView gameView)
    {
        _speedParticleSystem = Instantiate(ScriptableObjectsManager.PrefabLibrary.SpeedParticleSystem);
        _speedParticleSystem.transform.SetParent(ReceiverSprite.transform, false);

        gameView.SoundManager.PlaySpeedBoostSound();
    }

    public virtual void WithdrawVisualEffectSpeedFromReceiver()
    {
        if (_speedParticleSystem != null)
        {
            Destroy(_speedParticleSystem);
            _speedParticleSystem = null;
        }
    }

    public virtual void ApplyVisualEffectSizeChangedOnReceiver(GameView gameView)
    {
        gameView.SoundManager.PlayGrowSizeSound();
    }
}
