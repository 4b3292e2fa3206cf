using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Character base controller.
/// </summary>
public abstract class CharacterBaseController : GenericTiledItemController<Character>, IMolusEffectReceiver, IMoveableController, IMoveable, IMolusEffectReceiverRestricted {

	// GameObject references
	protected GameObject Sprites;

    // Other references
    protected CharacterBadgeController _badgeController;
    protected AbstractMolusEffectBaseBehaviour _activeMolusEffect;
    protected AbstractMolusEffectReceiverBaseVisualBehaviour _molusEffectReceiverVisualBehaviour;

	/// <summary>
	/// Gets or sets the forseen direction. (needed for Ramp detection)
	/// </summary>
	/// <value>The forseen direction.</value>
	public DirectionEnum ForseenDirection {
		get;
		protected set;
	}

	/// <summary>
	/// Gets or sets the forseen coordinates (needed for Ramp detection).
	/// </summary>
	/// <value>The forseen coordinates.</value>
	public TileCoordinates ForseenCoordinates {
		get;
		protected set;
	}

    /// <summary>
    /// Gets or sets a value indicating whether we should not count down next turn from skip X turns charater's property.
    /// </summary>
    /// <value><c>true</c> if do not count down next turn from skip X turns charater's property; otherwise, <c>false</c>.</value>
    public bool DoNotCountDownNextTurnFromSkipXTurnsMolusOffset {
        private get;
        set;
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        _badgeController = null;
        _activeMolusEffect = null;
        _molusEffectReceiverVisualBehaviour = null;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start() {
        CheckRulesConsistency();
    }

    /// <summary>
    /// Checks the rules consistency.
    /// </summary>
    protected virtual void CheckRulesConsistency() {
    }

    /// <summary>
    /// Setups the ParentLayer.
    /// </summary>
    protected override void SetupParentLayer() {
        transform.SetParent(_gameView.GetLayerTransform(PoolLayerEnum.Pool));
    }

	/// <summary>
	/// Sets up the sprite renderer.
	/// </summary>
	protected override void SetupSpriteRenderer() {
		// Disable singleSpriteRenderer on character parent transform	
	}

    /// <summary>
    /// Setups the components.
    /// </summary>
    protected override void SetupComponents(bool preserveExistingValues = false) {
		base.SetupComponents(preserveExistingValues);

        _badgeController = _itemGameObject.SafeGetComponent<CharacterBadgeController>(false);

        // Link badgeController to this controller
        if (_badgeController != null) {
            _badgeController.CharacterController = this;
        }

        _molusEffectReceiverVisualBehaviour = _itemGameObject.SafeGetComponent<AbstractMolusEffectReceiverBaseVisualBehaviour>(false);
    }

	/// <summary>
	/// Gets the sprites transform.
	/// </summary>
	/// <value>The sprites transform.</value>
	public Transform SpritesTransform {
		get {
			if (Sprites != null) {
				return Sprites.transform;
			}
			return GlobalTransform;
		}
	}

	/// <summary>
	/// Refresh the overall item View
	/// </summary>
	public override void RefreshItemView() {
		base.RefreshItemView(); // do not forget this one !
        RefreshBadge();
	}

    /// <summary>
    /// Refreshs the rotation.
    /// </summary>
    protected override void RefreshRotation() {
        switch (Item.Direction) {
		    case DirectionEnum.Left:
			    SpritesTransform.rotation = Quaternion.Euler(0f, 0f, 90f);
                break;
		    case DirectionEnum.Right:
			    SpritesTransform.rotation = Quaternion.Euler(0f, 0f, -90f);
                break;
		    case DirectionEnum.Down:
			    SpritesTransform.rotation = Quaternion.Euler(0f, 0f, 180f);
                break;
		    case DirectionEnum.None:
            default:
                SpritesTransform.rotation = Quaternion.Euler(0f, 0f, 0f);
                break;
        }
    }

    /// <summary>
    /// Refreshes the position.
    /// </summary>
    protected override void RefreshPosition() {
        GlobalTransform.localPosition = GameDataHelper.GetPositionFromTiledItem(Item);
		SpritesTransform.localPosition = Item.VisualPositionOffset;
    }

    /// <summary>
    /// Refreshes the scale and flip of the item
    /// </summary>
    protected override void RefreshScaleAndFlip() {
        var localScale = Vector3.one + Item.VisualScaleOffset;
        localScale.x = (Item.IsFlipped ? (-localScale.x) : (localScale.x));
        SpritesTransform.localScale = localScale;
    }

    /// <summary>
    /// Refreshes the badge.
    /// </summary>
    public void RefreshBadge() {
        if (_badgeController != null) {
		    _badgeController.UpdateBadge();
        }
    }

    /// <summary>
    /// Start the highlight of selected item.
    /// </summary>
    public override void StartHighlight () {
        AnimateShake();
	}

	/// <summary>
	/// Stop the highlight of selected item.
	/// </summary>
	public override void StopHighlight () {
        StopAllAnimations();
        RefreshItemView();
	}

	/// <summary>
	/// Animate shake on the character sprites gameobject.
	/// </summary>
	private void AnimateShake () {
        SpritesTransform.DOKill();
        SpritesTransform.DOShakePosition(0.3f, 0.025f, 1, 0f, false, true).SetLoops(-1);
    }
    
    /// <summary>
    /// Stop all animations.
    /// </summary>
    public virtual void StopAllAnimations() {
        GlobalTransform.DOKill();
        SpritesTransform.DOKill();
    }
    
    public event EventHandler OnTurnEndedEvent; //!< Event raised when character has finished its turn turn

    /// <summary>
    /// Raises the turn ended event.
    /// </summary>
    protected void RaiseOnTurnEnded() {
        if (OnTurnEndedEvent != null) {
            OnTurnEndedEvent(this, new EventArgs());
        }
    }

	/// <summary>
	/// End the turn.
	/// </summary>
	public virtual void EndTurn () {
        CountDownFromSkipXTurns();
        CountDownFromMolusEffectRemainingTurns();

        // raise the event so other Controller can do their stuff
        RaiseOnTurnEnded();
    }

    /// <summary>
    /// Counts down from skipping X turns.
    /// </summary>
    public void CountDownFromSkipXTurns() {
		// If skip turn is not infinite
		if (!WillSkipTurnForever) {
			if (DoNotCountDownNextTurnFromSkipXTurnsMolusOffset) {
				DoNotCountDownNextTurnFromSkipXTurnsMolusOffset = false;
				if (Item.SkipXTurns > 0) {
					Item.SkipXTurns = Item.SkipXTurns - 1;
				}
			} else if (Item.SkipXTurnsMolusEffectOffset > 0) {
				// does not count down this turn if there's a molusEffect offset
				Item.SkipXTurnsMolusEffectOffset--;
			} else if (Item.SkipXTurns > 0) {
				Item.SkipXTurns = Item.SkipXTurns - 1;
			}

            //Refresh Badge
            RefreshBadge();
		}
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="CharacterBaseController"/> will skip turn forever.
    /// </summary>
    /// <value><c>true</c> if will skip turn forever; otherwise, <c>false</c>.</value>
    public bool WillSkipTurnForever {
        get {
            return Item.SkipXTurns < 0;
        }
    }

    /// <summary>
    /// Updates the forseen coordinates.
    /// </summary>
    /// <param name="forseenCoordinates">Forseen coordinates.</param>
    /// <param name="forseenDirection">Forseen direction.</param>
    public void UpdateForseenCoordinatesAndDirection(TileCoordinates forseenCoordinates, DirectionEnum forseenDirection) {
        ForseenCoordinates = forseenCoordinates;
        ForseenDirection = forseenDirection;
    }
    
    /// <summary>
    /// Gets the number of completed moves in current turn.
    /// </summary>
    /// <value>The nb completed moves.</value>
    public int NbCompletedMoves {
        get {
            return Item.NbCompletedMoves;
        }
    }

    /// <summary>
    /// Gets the current direction.
    /// </summary>
    /// <value>The direction.</value>
    public DirectionEnum CurrentDirection {
        get {
            return Item.Direction;
        }
    }

    /// <summary>
    /// Gets the current coordinates.
    /// </summary>
    /// <value>The coordinates.</value>
    public TileCoordinates CurrentCoordinates {
        get {
            return Item.Coordinates;
        }
    }

    /// <summary>
    /// Gets the active molus effect.
    /// </summary>
    /// <value>The active molus effect.</value>
    public AbstractMolusEffectBaseBehaviour ActiveMolusEffect {
        get {
            return _activeMolusEffect;
        }
    }

	/// <summary>
	/// Coroutines to wait that the controller receive the molus.
	/// </summary>
	/// <returns>The wait receive molus.</returns>
	/// <param name="molus">Molus.</param>
	/// <param name="receiverIsMoving">If set to <c>true</c> receiver is moving.</param>
    public virtual System.Collections.IEnumerator DoWaitReceiveMolus(MolusBaseBehaviour molus, bool receiverIsMoving) {
        // Check receiver consistency
        if (CanApplyMolusEffectOfMolus(molus)) {
            if (_activeMolusEffect != null) {
                RemoveActiveMolusEffect();
            }
            SetupActiveMolusEffect(molus);
            ApplyMolusEffect(receiverIsMoving, _gameView);
        } else {
            FallBackCannotApplyMolusEffectOfMolus(molus);
        }

        yield return null;
    }

    /// <summary>
    /// Check if controller can apply the molus effect of molus.
    /// </summary>
    /// <returns><c>true</c>, if apply molus effect of molus was cand, <c>false</c> otherwise.</returns>
    /// <param name="molus">Molus.</param>
    public virtual bool CanApplyMolusEffectOfMolus(MolusBaseBehaviour molus) {
        return Item.CanReceiveMolus;
    }

    /// <summary>
    /// Fallbacks if cannot apply molus effect of molus.
    /// </summary>
    /// <param name="molus">Molus.</param>
    protected virtual void FallBackCannotApplyMolusEffectOfMolus(MolusBaseBehaviour molus) {
        _gameView.SoundManager.PlayErrorSound(1.2f);
    }

    /// <summary>
    /// Removes the active molus effect.
    /// </summary>
    protected virtual void RemoveActiveMolusEffect() {
        _activeMolusEffect.Withdraw();
        DestroyImmediate(_activeMolusEffect);
    }

    /// <summary>
    /// Setups the active molus effect.
    /// </summary>
    /// <param name="molus">Molus.</param>
    protected virtual void SetupActiveMolusEffect(MolusBaseBehaviour molus) {
        Type myType = molus.MolusEffectBehaviour.GetType();
        _activeMolusEffect = gameObject.AddComponent(myType) as AbstractMolusEffectBaseBehaviour;
        _activeMolusEffect.Setup(this, molus);
    }

    /// <summary>
    /// Applies the molus effect.
    /// </summary>
    /// <param name="receiverIsMoving">If set to <c>true</c> receiver is moving.</param>
    /// <param name="gameView">Game view.</param>
    protected virtual void ApplyMolusEffect(bool receiverIsMoving, GameView gameView) {
        _activeMolusEffect.Apply(receiverIsMoving, _gameView);        
    }

    /// <summary>
    /// End turn mainteinance (countdown from the active molus effect for how many turns left it lasts).
    /// </summary>
    private void CountDownFromMolusEffectRemainingTurns() {
        if (_activeMolusEffect != null) {
            _activeMolusEffect.CountDownFromRemainingTurns();
            if (_activeMolusEffect.LastForXRemainingTurns == 0) {
                RemoveActiveMolusEffect();
            }
        }
    }

    /// <summary>
    /// Gets the number moves per turn.
    /// </summary>
    /// <value>The number moves per turn.</value>
    public int NbMovesPerTurn {
        get {
            return Item.NbMovesPerTurn;
        }
    }

    /// <summary>
    /// Gets the prefab.
    /// </summary>
    /// <value>The prefab.</value>
    public GameObject Prefab {
        get {
            return Item.Entity.Prefab;
        }
    }

    /// <summary>
    /// Gets the molus effect receiver visual behaviour.
    /// </summary>
    /// <value>The molus effect receiver visual behaviour.</value>
    public AbstractMolusEffectReceiverBaseVisualBehaviour MolusEffectReceiverVisualBehaviour {
        get {
            return _molusEffectReceiverVisualBehaviour;
        }
    }

    /// <summary>
    /// Forces the skip turns forever.
    /// </summary>
    public void ForceSkipTurnsForever() {
        Item.SkipXTurns = -1; // -1 means skip forever, do not count anymore
        Item.SkipXTurnsMolusEffectOffset = 0; // reset SkipXTurnsMolusEffectOffset to 0.
        RefreshBadge();
    }

    /// <summary>
    /// Updates the skip X turns.
    /// </summary>
    /// <param name="nbTurnsToSkip">Nb turns to skip.</param>
    public void UpdateSkipXTurns(int nbTurnsToSkip) {
        Item.SkipXTurns = nbTurnsToSkip;
        RefreshBadge();
    }

    /// <summary>
    /// Updates the skip X turns molus effect offset.
    /// </summary>
    /// <param name="nbTurnsToOffset">Nb turns to offset.</param>
    public void UpdateSkipXTurnsMolusEffectOffset(int nbTurnsToOffset) {
        Item.SkipXTurnsMolusEffectOffset = nbTurnsToOffset;
        RefreshBadge();
    }

    /// <summary>
    /// Updates the number moves per turn.
    /// </summary>
    /// <param name="nbMovesPerTurn">Nb moves per turn.</param>
    public void UpdateNbMovesPerTurn(int nbMovesPerTurn) {
        Item.NbMovesPerTurn = nbMovesPerTurn;
    }

    /// <summary>
    /// Update the prefab.
    /// </summary>
    /// <param name="prefab">Prefab.</param>
    public void UpdatePrefab(GameObject prefab) {
        Item.Entity.Prefab = prefab;
        SetupPrefab();
    }

	/// <summary>
	/// Sets up prefab and sets Coordinates and Direction after prefab setup is done.
	/// It can be necessary for prefab needing setup before updating coordinates and direction.
	/// </summary>
	/// <param name="prefab">Prefab.</param>
	/// <param name="coordinates">Coordinates.</param>
	/// <param name="direction">Direction.</param>
	public void UpdatePrefabAtNewCoordinatesAndDirection(GameObject prefab, TileCoordinates coordinates, DirectionEnum direction) {
		Item.Entity.Prefab = prefab;
		Item.Coordinates = coordinates;
		Item.Direction = direction;
		SetupPrefab();
	}

	///
	/// IMoveableController
	/// -------------------

	/// <summary>
	/// Gets the occupied tiles at coord and direction (the main tile is at x=0 and y=0).
	/// </summary>
	/// <returns>The occupied tiles at coord and direction (coordinates in px according to the main Character tile).</returns>
	/// <param name="someCoordinates">Some coordinates.</param>
	/// <param name="someDirection">Some direction.</param>
	List<TileCoordinates> IMoveableController.GetOccupiedTilesAtCoordAndDirection(TileCoordinates someCoordinates, DirectionEnum someDirection) {
		return GetOccupiedTilesAtCoordAndDirection (someCoordinates, someDirection);
	}

	/// <summary>
	/// Gets the occupied tiles at coord and direction (the main tile is at x=0 and y=0).
	/// </summary>
	/// <returns>The occupied tiles at coord and direction (coordinates in px according to the main Character tile).</returns>
	/// <param name="someCoordinates">Some coordinates.</param>
	/// <param name="someDirection">Some direction.</param>
	List<TileCoordinates> IMoveable.GetOccupiedTilesAtCoordAndDirection(TileCoordinates someCoordinates, DirectionEnum someDirection) {
		return GetOccupiedTilesAtCoordAndDirection (someCoordinates, someDirection);
	}

	/// <summary>
	/// Determines whether this controller can move.
	/// </summary>
	/// <returns><c>true</c> if this instance can move the specified currentMove; otherwise, <c>false</c>.</returns>
	/// <param name="currentMove">Current move.</param>
	public abstract bool CanMove(int currentMove);

	/// <summary>
	/// Stuffs to do when a move is over.
	/// </summary>
	public abstract void EndMove();
}
