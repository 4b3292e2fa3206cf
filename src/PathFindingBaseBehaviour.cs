/*
 * Default path-finding rules that other behaviours override. A turn uses the offset GameDataHelper
 * gives (0,0) for the new direction, automatic moves keep their direction, and a blocked move
 * reverses. EndPathFinding does nothing here, but subclasses use it to advance their counters.
 */
using System;
using UnityEngine;

[DisallowMultipleComponent]
public class PathFindingBaseBehaviour : MonoBehaviour 
{
    public virtual TileCoordinates GetTransformationToGoToNextDirection(DirectionEnum currentDirection, DirectionEnum nextDirection, out bool existsAlternative, bool forceAlternative = false)
    {
        // forceAlternative is ignored and no alternative is ever offered.
        existsAlternative = false;
        TileCoordinates tc = new TileCoordinates(0,0);
        return GameDataHelper.TransformCoordinates(tc, nextDirection);
    }
    
    public virtual DirectionEnum GetAutoNextDirection(int currentMove, DirectionEnum currentDirection)
    {
        return currentDirection;
    }
    
    public virtual DirectionEnum GetAutoNextDirectionWhenFailedToMoveInDirection(int currentMove, DirectionEnum failedDirection)
    {
        return GameDataHelper.TransformDirection(failedDirection, DirectionComparisonEnum.Reverse);
    }

    public virtual void EndPathFinding()
    {

    }
}
