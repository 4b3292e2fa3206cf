/*
 * Per-character data loaded with a level: turns to skip, threat level, whether the Molus effect
 * can apply, moves per turn, and visual offsets. The nullable backing fields stay unset until a
 * Load method or a setter assigns them, and reading their property before that throws. Each Load
 * method either overwrites values with the given defaults or, with preserveExistingValues, keeps
 * any value already set.
 */
using UnityEngine;

// @details TiledItem with specifics advanced information for "hero" gameobjects of type MOVE or MOVENONSTOP.
// Generated from method : LevelLoaderUtils.LoadMap.

public class Character : TiledItem {
	/// <summary>
	/// These are nullable so the Load methods can tell a value that was never set from one set to
	/// zero or false.
	/// </summary>
	private int? _skipXTurns;
	private int? _threatLevel;
	private bool? _canReceiveMolus;
	private int? _nbMovesPerTurn;

	/// <summary>
	/// These public fields back the Visual properties, so they can be set either directly or
	/// through the property.
	/// </summary>
	public Vector3 _visualPositionOffset;
	public Vector3 _visualScaleOffset;
	public int _visualSortingOrderOffset;

	#region CONSTRUCTORS

	public Character() {}

	public Character(TiledItem tiledItem) : base(tiledItem) {}

	#endregion CONSTRUCTORS

	#region PROPERTIES

	public int SkipXTurns {
		get { return _skipXTurns.Value; }
		set { _skipXTurns = value; }
	}
	public int ThreatLevel {
		get { return _threatLevel.Value; }
		set { _threatLevel = value; }
	}
	public bool CanReceiveMolus {
		get { return _canReceiveMolus.Value; }
		set { _canReceiveMolus = value; }
	}

	//////////////////////////////////////////////////////////////
	/// <summary>
	/// check if getting molus effect has been already apply for this turn
	/// </summary>
	public int SkipXTurnsMolusEffectOffset {
		get;
		set;
	}

	/// <summary>
	/// Get the number of moves completed during turn.
	/// When the position is entirely finished, the value is reset.
	/// </summary>
	public int NbCompletedMoves {
		get;
		set;
	}

	/// <summary>
	/// Gets the number of moves per turn.
	/// Can be modified by MoveGroundTypeEnum.FastTile.
	/// </summary>
	public int NbMovesPerTurn {
		get { return _nbMovesPerTurn.Value; }
		set { _nbMovesPerTurn = value; }
	}

	/// <summary>
	/// Gets or sets the visual position offset.
	/// </summary>
	public Vector3 VisualPositionOffset {
		get { return _visualPositionOffset; }
		set { _visualPositionOffset = value; }
	}

	/// <summary>
	/// Gets or sets the visual scale offset.
	/// </summary>
	public Vector3 VisualScaleOffset {
		get { return _visualScaleOffset; }
		set { _visualScaleOffset = value; }
	}

	public int VisualSortingOrderOffset {
		get { return _visualSortingOrderOffset; }
		set { _visualSortingOrderOffset = value; }
	}

	#endregion PROPERTIES

	#region METHODS

	// Called when loading a Tiled level
	public void LoadCharacterValues(int skipXTurnsByDefault, int threatLevelByDefault, bool preserveExistingValues = false) {
		// Example: with preserveExistingValues true and SkipXTurns already 2, a default of 0
		// leaves 2; with the flag false, the default 0 replaces it.
		if (!preserveExistingValues || !_skipXTurns.HasValue)
			_skipXTurns = skipXTurnsByDefault;
		if (!preserveExistingValues || !_threatLevel.HasValue)
			_threatLevel = threatLevelByDefault;
	}

	// Called when loading a Tiled level
	public void LoadMovingValues(int nbMovePerTurnByDefault, int nbCompletedMove, bool preserveExistingValues = false) {
		if (!preserveExistingValues || !_nbMovesPerTurn.HasValue)
			_nbMovesPerTurn = nbMovePerTurnByDefault;
		// NbCompletedMoves is always overwritten, even when the other values are preserved.
		NbCompletedMoves = nbCompletedMove;
	}

	// Called when loading a Tiled level
	public void LoadMolusEffectReceiverValues(bool canReceiveMolusByDefault, bool preserveExistingValues = false) {
		// With preserveExistingValues true, a CanReceiveMolus of false that is already set stays
		// false even if the default is true.
		if (!preserveExistingValues || !_canReceiveMolus.HasValue)
			_canReceiveMolus = canReceiveMolusByDefault;
	}

	#endregion METHODS
}
