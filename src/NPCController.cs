/*
 * Controls an NPC on the tile grid. SetupComponents gathers the object's setup, movement,
 * molus-receiver, generic and pop behaviours, hands each one a reference to this controller and
 * loads their defaults into Item. During a turn, movement code fills WillCompleteMove and the
 * Forseen values, GetForseenOccupiedTiles reads them, and EndMove consumes and resets them along
 * with the rearrangement offsets. Molus eligibility combines Item state with the optional
 * conditional receiver, which can also replace the base fallback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class NPCController : CharacterBaseController, IMoveableNPCController {
	protected MoveableNPCBehaviour _moveBehaviour;
	private NPCBasePopVisualBehaviour _popBehaviour;
	protected MolusConditionalReceiverController _molusConditionalReceiverController;

	// Properties
	public float OffsetXRearrange { get; set; }
	public float OffsetYRearrange { get; set; }
	public float OffsetScaleRearrange { get; set; }
	public int SortingOrderRearrange { get; set; }
	public BounceBackTypeEnum ForseenBounceBackFromFrontalCrash { get; set; }
	public bool WillCompleteMove { get; set; }
	public NPCBasePopVisualBehaviour PopBehaviour => _popBehaviour;
	
	protected override void OnDestroy() {
		base.OnDestroy();
		_moveBehaviour = null;
		_molusConditionalReceiverController = null;
	}
	
	protected override void SetupComponents(bool preserveExistingValues = false) {
		base.SetupComponents(preserveExistingValues);

		// Get the unique setups components
		NPCControllerSetup setup = _itemGameObject.SafeGetComponent<NPCControllerSetup>();
		Sprites = setup.Sprites;
		Item.LoadCharacterValues(setup.SkipXTurnsByDefault, setup.ThreatLevelByDefault, preserveExistingValues);

		// Get the other components, load the defaults, check for inconsistencies
		_moveBehaviour = _itemGameObject.SafeGetComponent<MoveableNPCBehaviour>();
		// A missing MoveableNPCBehaviour makes the NPC static: HasMoveableAIBehaviour turns false,
		// CanMove always refuses and EndMove skips the forseen flush.
		if (_moveBehaviour != null) {
			_moveBehaviour.MoveableController = this;
			Item.LoadMovingValues(_moveBehaviour.NbMovesPerTurnByDefault, 0, preserveExistingValues);
		} else {
			Item.LoadMovingValues(0, 0, preserveExistingValues); // a static NPC's moves, read by a moves-per-turn effect
		}

		bool canReceiveMolusByDefault = false;
		_molusConditionalReceiverController = _itemGameObject.SafeGetComponent<MolusConditionalReceiverController>();
		if (_molusConditionalReceiverController != null) {
			canReceiveMolusByDefault = _molusConditionalReceiverController.CanReceiveMolusByDefault;
		}
		Item.LoadMolusEffectReceiverValues(canReceiveMolusByDefault, preserveExistingValues);
		

		// Every NPCBaseBehaviour component on the object gets this controller; the list is filled
		// through the GetComponents overload that writes into a supplied list.
		List<NPCBaseBehaviour> listOfBehaviours = new List<NPCBaseBehaviour>();
		_itemGameObject.GetComponents<NPCBaseBehaviour>(listOfBehaviours);
		foreach (NPCBaseBehaviour npcBaseBehaviour in listOfBehaviours) {
			npcBaseBehaviour.SetNPCController(this);
		}

		_popBehaviour = _itemGameObject.GetComponent<NPCBasePopVisualBehaviour>();
	}

	protected override void CheckRulesConsistency() {
		if (HasMoveableAIBehaviour) {
			// Only moving NPCs larger than one tile are checked; they must have a ThreatLevel
			// above 0, otherwise setup throws.
			if(Item.Width > 1 || Item.Height > 1) {
				if(!IsThreateningCharacter)
					throw new Exception("RULE CONSISTENCY VIOLATION : A NPC having a size different from 1x1 cannot rearrange and then must be threatening (= ThreatLevel must be > 1). Incriminated : " + gameObject.name);
			}
		}
	}

	public event EventHandler OnTurnStartedEvent;
	protected void RaiseOnTurnStarted() {
		if(OnTurnStartedEvent != null)
			OnTurnStartedEvent(this, new EventArgs());
	}

	/// <summary>
	/// Method called at the start of a turn, announces it
	/// TO OVERRIDE
	/// </summary>
	public virtual void StartTurn() {
		RaiseOnTurnStarted();
	}

	//To check if the NPC can receive a molus effect
	public override bool CanApplyMolusEffectOfMolus(MolusBaseBehaviour molus) {
		// An NPC that will skip turns forever, or whose Item forbids molus, refuses first; the
		// conditional receiver can only narrow an allowed result, never grant a refused one.
		bool result = !WillSkipTurnForever && Item.CanReceiveMolus;
		if(result && _molusConditionalReceiverController != null)
			result = _molusConditionalReceiverController.CanApplyMolusEffectOfMolus(molus);
		return result;
	}
	protected override void FallBackCannotApplyMolusEffectOfMolus(MolusBaseBehaviour molus) {
		// With a conditional receiver present, its fallback replaces the base one rather than
		// adding to it.
		if(_molusConditionalReceiverController != null)
			_molusConditionalReceiverController.FallBackCannotApplyMolusEffectOfMolus(molus);
		else
			base.FallBackCannotApplyMolusEffectOfMolus(molus);
	}

	public override bool CanMove(int currentMove) {
		if(!HasMoveableAIBehaviour)
			return false;

		if(Item.SkipXTurns != 0)
			return false;

		if(Item.SkipXTurnsMolusEffectOffset != 0)
			return false;

		// currentMove may equal NbMovesPerTurn: with 2 moves per turn, currentMove 2 passes and 3
		// fails. Any pending SkipXTurns count or molus skip offset blocks movement before this
		// check.
		if(Item.NbMovesPerTurn < currentMove)
			return false;

		return true;
	}

	public override void EndMove() {
		if(HasMoveableAIBehaviour) {
			// NbCompletedMoves grows only for moves flagged as completing; the forseen values are
			// reset either way so the next move starts clean.
			if(WillCompleteMove) {
				Item.NbCompletedMoves++;
				MoveableAIBehaviour.EndMove();
			}

			// Flush the turn given variables
			WillCompleteMove = false;
			ForseenCoordinates = null;
			ForseenDirection = DirectionEnum.None;
			ForseenBounceBackFromFrontalCrash = BounceBackTypeEnum.None;
		}

		// Flush the rearrangement variables at the end of the move
		OffsetXRearrange = 0f;
		OffsetYRearrange = 0f;
		OffsetScaleRearrange = 0f;
		SortingOrderRearrange = 0;
	}
	public AbstractMoveableAIBaseBehaviour MoveableAIBehaviour { get { return _moveBehaviour; } }
	public bool HasMoveableAIBehaviour { get { return _moveBehaviour != null; } }

	public bool IsThreateningCharacter { get { return Item.ThreatLevel > 0; } }

	public List<TileCoordinates> GetForseenOccupiedTiles() {
		// Get the tiles the NPC will occupy, or the current ones if no move is forseen
		if(HasMoveableAIBehaviour && ForseenCoordinates != null && ForseenBounceBackFromFrontalCrash == BounceBackTypeEnum.None)
			return GetOccupiedTilesAtCoordAndDirection(ForseenCoordinates, ForseenDirection);
		else
			return GetCurrentOccupiedTiles();
	}
	/// <summary>
	/// Spawns a pool object through the game view and returns its controller.
	/// </summary>
	public PoolObjectController EmitPoolObject(PoolObject item) {
		return _gameView.EmitPoolObject(item);
	}
}
