/*
 * Controls a floating pool object, which may also be a molus and may also move. SetupComponents
 * links the optional move and molus behaviours and the pop behaviour back to this controller, and
 * Start then throws unless the combination is one of three allowed shapes: moving molus, static
 * molus, or static non-molus object. Movement follows a turn cycle: the Forseen values and
 * WillCompleteMove are filled during a turn, read by GetForseenOccupiedTiles and cleared by
 * EndMove.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool object controller.
/// </summary>
[DisallowMultipleComponent]													//Remove the possibility to add this script multiple times to the same object
public class PoolObjectController : GenericTiledItemController<PoolObject>, IMoveablePoolObjectController {
    private SpriteRenderer _spriteRenderer;
    private MolusBaseBehaviour _molusBehaviour;
    private MoveablePoolObjectBehaviour _moveBehaviour;
    private PoolObjectBasePopVisualBehaviour _popBehaviour;

    // Properties
    public DirectionEnum ForseenDirection { get; set; }
    public TileCoordinates ForseenCoordinates { get; set; }
    public BounceBackTypeEnum ForseenBounceBackFromFrontalCrash { get; set; }
    public bool WillCompleteMove { get; set; }
    public PoolObjectBasePopVisualBehaviour PopBehaviour => _popBehaviour;


    protected override void OnDestroy() {
        base.OnDestroy();
        _spriteRenderer = null;
        _moveBehaviour = null;
        _molusBehaviour = null;
    }

    void Start() {
        CheckRulesConsistency();
    }

    /// <summary>
    /// Allowed combinations: a moving molus needs the OnEncounterAnyCharacter trigger and a
    /// MovingMolusPopVisualBehaviour; a static molus needs a MolusPopVisualBehaviour; a non-molus
    /// object must not move and needs a FloatingObjectPopVisualBehaviour. A null pop behaviour
    /// fails every type check and throws.
    /// </summary>
    private void CheckRulesConsistency() {
        if(HasMolusBehaviour) {
            if(HasMoveableAIBehaviour) {
                if(MolusBehaviour.ActivationTrigger != MolusActivationTriggerEnum.OnEncounterAnyCharacter)
                    throw new Exception("RULE CONSISTENCY VIOLATION : A moving molus must have its ActivationTrigger set to OnEncounterAnyCharacter");
                if(!(_popBehaviour is MovingMolusPopVisualBehaviour))
                    throw new Exception("RULE CONSISTENCY VIOLATION : A moving molus must have a MovingMolusPopVisualBehaviour. Incriminated : " + name);
            }
            else {
                if(!(_popBehaviour is MolusPopVisualBehaviour))
                    throw new Exception("RULE CONSISTENCY VIOLATION : A molus (not moving) must have a MolusPopVisualBehaviour. Incriminated : " + name);
            }

        } else {
            if(HasMoveableAIBehaviour)
                throw new Exception("RULE CONSISTENCY VIOLATION : A floating object (not a molus) cannot be moveable. Incriminated : " + name);
            if(!(_popBehaviour is FloatingObjectPopVisualBehaviour))
                throw new Exception("RULE CONSISTENCY VIOLATION : A floating object (not a molus) must have a FloatingObjectPopVisualBehaviour. Incriminated : " + name);
        }
    }

    protected override void SetupParentLayer() {
        transform.SetParent(_gameView.GetLayerTransform(PoolLayerEnum.Pool));
    }
    protected override void SetupSpriteRenderer() {
        // Get the sprite renderer
        _spriteRenderer = _itemGameObject.SafeGetComponent<SpriteRenderer>(true);

        // The sprite is loaded by name from the settings' asset bundle only when no
        // MultipleSpritesController is present and Item names a sprite; the sorting order is
        // applied in every case.
        if(!_itemGameObject.HasComponent<MultipleSpritesController>() && Item.SpriteName != null) {
            Sprite sprite = AssetBundlesManager.Get(ScriptableObjectsManager.Settings.AssetBundleName).LoadAsset<Sprite>(Item.SpriteName);
            _spriteRenderer.sprite = sprite;
        }

        _spriteRenderer.sortingOrder = Item.SortingOrder;
    }
    protected override void SetupComponents(bool preserveExistingValues = false) {
        // Get the other components, load the defaults, check for inconsistencies
        _moveBehaviour = _itemGameObject.SafeGetComponent<MoveablePoolObjectBehaviour>();
        // Without a moveable behaviour no moving values are loaded, and CanMove always refuses.
        if(_moveBehaviour != null) {
            _moveBehaviour.MoveableController = this;
            Item.LoadMovingValues(_moveBehaviour.NbMovesPerTurnByDefault, 0, preserveExistingValues);
        }

        _molusBehaviour = _itemGameObject.SafeGetComponent<MolusBaseBehaviour>();
        if(_molusBehaviour != null)
            _molusBehaviour.PoolObjectController = this;

        // Get the pop behaviour
        _popBehaviour = _itemGameObject.GetComponent<PoolObjectBasePopVisualBehaviour>();
        // The pop behaviour is dereferenced without a check, so every pool object prefab needs one
        // before setup runs.
        _popBehaviour.PoolObjectController = this;
    }

    public event DepopEventHandler OnDepopEvent;
    public void RaiseOnDepop(PoolObjectDepopTypeEnum depopType) {
        if(OnDepopEvent != null)
            OnDepopEvent(this, new DepopEventArgs(depopType));
    }
    public bool IsRequestingDepop { get; set; }

    public MolusBaseBehaviour MolusBehaviour { get { return _molusBehaviour; } }
    public bool HasMolusBehaviour { get { return _molusBehaviour != null; } }
    /// <summary>
    /// Reads whatever sprite the renderer currently shows, which SetupSpriteRenderer may have set
    /// from the asset bundle.
    /// </summary>
    public Sprite MolusSprite { get { return _spriteRenderer.sprite; } }

    public bool CanMove(int currentMove) {
        // Only the moveable behaviour and the move budget gate a pool object: with NbMovesPerTurn
        // 1, currentMove 1 passes and 2 fails.
        if(!HasMoveableAIBehaviour || Item.NbMovesPerTurn < currentMove)
            return false;
        return true;
    }

    public void EndMove() {
        if(HasMoveableAIBehaviour) {
            // Only flagged moves count toward NbCompletedMoves and reach the AI behaviour's
            // EndMove; the forseen values are cleared regardless, but only for moveable objects.
            if(WillCompleteMove) {
                Item.NbCompletedMoves++;
                MoveableAIBehaviour.EndMove();
            }
            //Flush the forseen direction
            WillCompleteMove = false;
            ForseenDirection = DirectionEnum.None;
            ForseenCoordinates = null;
            ForseenBounceBackFromFrontalCrash = BounceBackTypeEnum.None;
        }
    }
    /// <summary>
    /// Movement code sets the target tile and facing together; EndMove clears both.
    /// </summary>
    public void UpdateForseenCoordinatesAndDirection(TileCoordinates forseenCoordinates, DirectionEnum forseenDirection) {
        ForseenCoordinates = forseenCoordinates;
        ForseenDirection = forseenDirection;
    }

    public AbstractMoveableAIBaseBehaviour MoveableAIBehaviour {
        get { return _moveBehaviour; }
    }

    public bool HasMoveableAIBehaviour { get { return _moveBehaviour != null; } }

    public List<TileCoordinates> GetForseenOccupiedTiles() {
        // Get the tiles the object will occupy, or the current ones if no move is forseen
        if(HasMoveableAIBehaviour && ForseenCoordinates != null && ForseenBounceBackFromFrontalCrash == BounceBackTypeEnum.None)
            return GetOccupiedTilesAtCoordAndDirection(ForseenCoordinates, ForseenDirection);
        else
            return GetCurrentOccupiedTiles();
    }

    public int NbCompletedMoves { get { return Item.NbCompletedMoves; } }
    public DirectionEnum CurrentDirection { get { return Item.Direction; } }
    public TileCoordinates CurrentCoordinates { get { return Item.Coordinates; } }

    /// <summary>
    /// Both explicit implementations forward to the inherited method, letting one body serve the
    /// IMoveable and IMoveableController signatures.
    /// </summary>
    List<TileCoordinates> IMoveable.GetOccupiedTilesAtCoordAndDirection(TileCoordinates someCoordinates, DirectionEnum someDirection) {
        return GetOccupiedTilesAtCoordAndDirection(someCoordinates, someDirection);
    }
    List<TileCoordinates> IMoveableController.GetOccupiedTilesAtCoordAndDirection(TileCoordinates someCoordinates, DirectionEnum someDirection) {
        return GetOccupiedTilesAtCoordAndDirection(someCoordinates, someDirection);
    }
}
