/*
 * Returns the tile offset for a change of direction. Keeping or reversing the direction uses the
 * base offset. A quarter turn builds both a clockwise and a counter-clockwise offset for the new
 * direction from the two inspector factors, then returns the one matching the turn.
 */
using UnityEngine;
using System;

public class PathFinding1x2BaseBehaviour : PathFindingBaseBehaviour 
{
    public int PreviousDirRotationFactor;
    public int NextDirRotationFactor;
    
    public override TileCoordinates GetTransformationToGoToNextDirection(DirectionEnum currentDirection, DirectionEnum nextDirection, out bool existsAlternative, bool forceAlternative)
    {
        DirectionComparisonEnum directionComparisonResult = GameDataHelper.CompareDirection(currentDirection, nextDirection);
        if(directionComparisonResult == DirectionComparisonEnum.Same || directionComparisonResult == DirectionComparisonEnum.Reverse)
            return base.GetTransformationToGoToNextDirection(currentDirection, nextDirection, out existsAlternative, forceAlternative);

        TileCoordinates tcClockWise = new TileCoordinates();
        TileCoordinates tcCounterClockWise = new TileCoordinates();

        // A positive PreviousDirRotationFactor means two offsets exist. By default the full factor
        // is used and existsAlternative is set; forceAlternative asks for the offset with the
        // factor lowered by one instead.
        int finalRotationFactor = PreviousDirRotationFactor;
        existsAlternative = false;
        if(finalRotationFactor > 0) {
            if(forceAlternative) {
                finalRotationFactor--;
            }else { 
                existsAlternative = true;
            }
        }
        
        // Example, turning clockwise to Up with factors 1 and 0: unforced gives (1 - 1, 0) = (0,
        // 0) with existsAlternative true, and forced gives (1, 0). Any other direction value
        // leaves both offsets at default.
        switch(nextDirection)
        {
            case DirectionEnum.Up:
                tcClockWise = new TileCoordinates(1 - finalRotationFactor, 0 + NextDirRotationFactor);
                tcCounterClockWise = new TileCoordinates(0 + finalRotationFactor, 0 + NextDirRotationFactor);
                break;
            case DirectionEnum.Down:
                tcClockWise = new TileCoordinates(0 + finalRotationFactor, -1 - NextDirRotationFactor);
                tcCounterClockWise = new TileCoordinates(1 - finalRotationFactor, -1 - NextDirRotationFactor);
                break;
            case DirectionEnum.Left:
                tcClockWise = new TileCoordinates(-1 - NextDirRotationFactor, 1 - finalRotationFactor);
                tcCounterClockWise = new TileCoordinates(-1 - NextDirRotationFactor, 0 + finalRotationFactor);                
                break;
            case DirectionEnum.Right:
                tcClockWise = new TileCoordinates(0 + NextDirRotationFactor, 0 + finalRotationFactor);
                tcCounterClockWise = new TileCoordinates(0 + NextDirRotationFactor, 1 - finalRotationFactor);
                break;
        }

        // Only CounterClockWise or other unexpected comparison values reach the else branch, since
        // Same and Reverse returned earlier.
        if(directionComparisonResult == DirectionComparisonEnum.ClockWise)
            return tcClockWise;
        else
            return tcCounterClockWise;
    }
}
