using UnityEngine;

/// <summary>
/// Hero controller.
/// </summary>
public class HeroController : CharacterBaseController {

	// References
    protected MoveableHeroBehaviour _moveBehaviour;
    private NPCBasePopVisualBehaviour _popBehaviour;

    /// <summary>
    /// Gets the active molus sprite.
    /// </summary>
    /// <value>The active molus sprite.</value>
    public Sprite ActiveMolusSprite {
		get;
		private set;
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected override void OnDestroy() {
		if (_activeMolusEffect != null) {
			_activeMolusEffect.OnLastForXTurnsChangedEvent -= ActiveMolusEffect_OnLastForXTurnsChangedEvent;
		}
		_moveBehaviour = null;
		base.OnDestroy();
    }

    /// <summary>
    /// Setups the ParentLayer.
    /// </summary>
    protected override void SetupParentLayer() {
		transform.SetParent(_gameView.GetLayerTransform(PoolLayerEnum.Level));
    }

    /// <summary>
    /// Setups the components.
    /// </summary>
    protected override void SetupComponents(bool preserveExistingValues = false) {
        base.SetupComponents(false);

		// Setup prefab references
		HeroControllerSetup heroControllerSetup = _itemGameObject.SafeGetComponent<HeroControllerSetup>(false);
		Sprites = heroControllerSetup.Sprites;

        // Setup character values
        Item.LoadCharacterValues(heroControllerSetup.SkipXTurnsByDefault, 0, preserveExistingValues);

		// move behaviour
		_moveBehaviour = _itemGameObject.SafeGetComponent<MoveableHeroBehaviour>(false);
		_moveBehaviour.MoveableController = this;

		// Setup moving values
		Item.LoadMovingValues (_moveBehaviour.NbMovesPerTurnByDefault, 0, preserveExistingValues);

        // Setup Molus effect receiver values
        Item.LoadMolusEffectReceiverValues(true, preserveExistingValues);

        // Setup hero pop
        _popBehaviour = _itemGameObject.GetComponent<NPCBasePopVisualBehaviour>();
    }

    /// <summary>
    /// Checks the rules consistency.
    /// </summary>
    protected override void CheckRulesConsistency() {
        base.CheckRulesConsistency();
    }
    
    /// <summary>
    /// Setups the active molus effect.
    /// </summary>
    /// <param name="molus">Molus.</param>
    protected override void SetupActiveMolusEffect(MolusBaseBehaviour molus) {
		base.SetupActiveMolusEffect(molus);
		_activeMolusEffect.OnLastForXTurnsChangedEvent += ActiveMolusEffect_OnLastForXTurnsChangedEvent;
        ActiveMolusSprite = molus.MolusSprite;

		RaiseOnActiveMolusEffectSetup();
    }

    /// <summary>
    /// Removes the active molus effect.
    /// </summary>
    protected override void RemoveActiveMolusEffect() {
		if (_activeMolusEffect != null) {
			_activeMolusEffect.OnLastForXTurnsChangedEvent -= ActiveMolusEffect_OnLastForXTurnsChangedEvent;
		}

		base.RemoveActiveMolusEffect();

		RaiseOnActiveMolusEffectRemoved();
    }

	/// <summary>
	/// Removes the active molus effect (with the possibility to disable the event)
	/// </summary>
	/// <param name="doNotRaiseMolusRemovedEvent">If set to <c>true</c> do not raise molus removed event.</param>
	public void ForceRemoveActiveMolusEffect(bool doNotRaiseMolusRemovedEvent = false) {
        // Call parent method to destroy the object
        if (_activeMolusEffect != null) {
            if (doNotRaiseMolusRemovedEvent) {
                if (_activeMolusEffect != null) {
                    _activeMolusEffect.OnLastForXTurnsChangedEvent -= ActiveMolusEffect_OnLastForXTurnsChangedEvent;
                }
                base.RemoveActiveMolusEffect();
            } else {
                RemoveActiveMolusEffect();
            }
        }
    }

    private void ActiveMolusEffect_OnLastForXTurnsChangedEvent(object sender, System.EventArgs e) {
        RaiseOnMolusEffectLastForXTurnsChanged();
    }

    /// MolusEffectReceivers EventHandlers
    /// --------------------
    
    public event System.EventHandler OnActiveMolusEffectSetupEvent;

    /// <summary>
    /// Raises the on active molus effect setup event.
    /// </summary>
    public void RaiseOnActiveMolusEffectSetup() {
        if (OnActiveMolusEffectSetupEvent != null) {
            OnActiveMolusEffectSetupEvent(this, new System.EventArgs());
        }
    }

    public event System.EventHandler OnActiveMolusEffectRemovedEvent;

    /// <summary>
    /// Raises the on active molus effect removed event.
    /// </summary>
    public void RaiseOnActiveMolusEffectRemoved() {
        if (OnActiveMolusEffectRemovedEvent != null) {
            OnActiveMolusEffectRemovedEvent(this, new System.EventArgs());
        }
    }

    public event System.EventHandler OnMolusEffectLastForXTurnsChangedEvent;

    /// <summary>
    /// Raises the on active molus effect's last for X turns changed.
    /// </summary>
    public void RaiseOnMolusEffectLastForXTurnsChanged() {
        if (OnMolusEffectLastForXTurnsChangedEvent != null) {
            OnMolusEffectLastForXTurnsChangedEvent(this, new System.EventArgs());
        }
    }


    /// CharacterControllerBase overriden methods
    /// --------------------

    /// <summary>
    /// Determines whether this controller can move.
    /// </summary>
    /// <returns><c>true</c> if this instance can move the specified currentMove; otherwise, <c>false</c>.</returns>
    /// <param name="currentMove">Current move.</param>
    public override bool CanMove (int currentMove) {
        if (Item.SkipXTurns != 0 || Item.SkipXTurnsMolusEffectOffset != 0 || Item.NbMovesPerTurn < currentMove) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Stuffs to do when moves is over.
	/// </summary>
	public override void EndMove() {

		// Nb Moves in the current turn of the character
		Item.NbCompletedMoves++;

		// Animate Hero
		MoveBehaviour.EndMove();
	}

	/// <summary>
	/// Gets the move behaviour.
	/// </summary>
	/// <value>The move behaviour.</value>
	public MoveableHeroBehaviour MoveBehaviour { get { return _moveBehaviour; } }

    /// <summary>
    /// Gets the pop behaviour.
    /// </summary>
    /// <value>The pop behaviour.</value>
    public NPCBasePopVisualBehaviour PopBehaviour { get { return _popBehaviour; } }
}
