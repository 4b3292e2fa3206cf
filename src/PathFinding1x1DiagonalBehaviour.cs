using System;
using UnityEngine;

/// <summary>
/// Behaviour to apply when a NPC's continuous direct move lead him to a 1x1 diagonal crash (both sides are non restorable obstacles)
/// 
/// This is the behaviour of the 1x1 diagonals in move mode
/// </summary>
public class PathFinding1x1DiagonalBehaviour : PathFindingBaseBehaviour {
    public bool IsClockwise = true;

    private int _currentPathFindingIndex = 1;

    public override TileCoordinates GetTransformationToGoToNextDirection(DirectionEnum currentDirection, DirectionEnum nextDirection, out bool existsAlternative, bool forceAlternative = false) {
        if (_currentPathFindingIndex == 0) {
            existsAlternative = false;

            // The default 1x1 movement consist of NO TRANSFORMATION
            TileCoordinates defaultTransformation = new TileCoordinates(0, 0);

            defaultTransformation = GameDataHelper.TransformCoordinates(defaultTransformation, nextDirection); // One more time since base behaviour did not pass nextDirection but currentDirection
            defaultTransformation = GameDataHelper.TransformCoordinates(defaultTransformation, GameDataHelper.TransformDirection(nextDirection, IsClockwise ? DirectionComparisonEnum.ClockWise : DirectionComparisonEnum.CounterClockWise));

            return defaultTransformation;
        }
        else {
            existsAlternative = false;
            return null;
        }
    }

    public override DirectionEnum GetAutoNextDirectionWhenFailedToMoveInDirection(int currentMove, DirectionEnum failedDirection) {
        throw new Exception("RULE CONSISTENCY VIOLATION : A MoveableBehaviour that AttemptNewDirection cannot have a PathFinding1x1DiagonalBehaviour Component. Incriminated :" + gameObject.name);
    }

    public override void EndPathFinding() {
        _currentPathFindingIndex++;
        if (_currentPathFindingIndex > 1) {
            _currentPathFindingIndex = 0;
        }
    }
}
