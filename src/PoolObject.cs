/*
 * Movement data for a pool object: its moves per turn and the moves completed this turn.
 * NbMovesPerTurn lives in a nullable field, so reading it throws until LoadMovingValues or the
 * setter assigns it. The preserveExistingValues flag keeps a value that is already set.
 */
using UnityEngine;

// @details TiledItem with specifics advanced information for PoolObject gameobjects.
// @sa LevelLoaderUtils.LoadMap.
public class PoolObject : TiledItem {
	private int? _nbMovesPerTurn;

	#region CONSTRUCTORS

	public PoolObject() {}

	public PoolObject(TiledItem tiledItem) : base(tiledItem) {	}

	#endregion CONSTRUCTORS

	#region PROPERTIES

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
	/// </summary>
	public int NbMovesPerTurn {
		get { return _nbMovesPerTurn.Value; }
		set { _nbMovesPerTurn = value; }
	}

	#endregion PROPERTIES

	#region METHODS
	public void LoadDefaultValues(bool preserveExistingValues = false) {

	}

	// Called when loading a Tiled level
	public void LoadMovingValues(int nbMovesPerTurnByDefault, int nbCompletedMove, bool preserveExistingValues = false) {
		// Example: with preserveExistingValues true and 3 moves already set, a default of 1 leaves
		// 3.
		if (!preserveExistingValues || !_nbMovesPerTurn.HasValue)
			_nbMovesPerTurn = nbMovesPerTurnByDefault;
		// The completed count is reset to the given value on every call, whatever the preserve
		// flag says.
		NbCompletedMoves = nbCompletedMove;
	}
	#endregion METHODS
}
