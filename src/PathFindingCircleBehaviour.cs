/*
 * Goes straight and turns once per counter cycle, and can turn instead of reversing when blocked.
 * ClockWise sets the side of every turn.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class PathFindingCircleBehaviour : PathFindingBaseBehaviour 
{
    public bool ClockWise = true;
    public bool CircleOnObstacle = true;
    public int radius;
    /// <summary>
    /// Cycles from 0 to radius through EndPathFinding. With radius 2 the counter reads 0, 1, 2, 0,
    /// so every third call turns; radius 0 turns every time.
    /// </summary>
    private int _currentPathFindingIndex = 0;
    
    public override DirectionEnum GetAutoNextDirection(int currentMove, DirectionEnum currentDirection)
    {
        if(_currentPathFindingIndex == radius)
            return GameDataHelper.TransformDirection(currentDirection, (ClockWise) ? DirectionComparisonEnum.ClockWise : DirectionComparisonEnum.CounterClockWise);
        else
            return base.GetAutoNextDirection(currentMove, currentDirection);
    }
    
    public override DirectionEnum GetAutoNextDirectionWhenFailedToMoveInDirection(int currentMove, DirectionEnum failedDirection)
    {
        // With CircleOnObstacle off, the base rule reverses instead.
        if(CircleOnObstacle)
            return GameDataHelper.TransformDirection(failedDirection, (ClockWise) ? DirectionComparisonEnum.ClockWise : DirectionComparisonEnum.CounterClockWise);
        else
            return base.GetAutoNextDirectionWhenFailedToMoveInDirection(currentMove, failedDirection);
    }
    
    public override void EndPathFinding()
    {
        _currentPathFindingIndex ++;
        if(_currentPathFindingIndex > radius)
            _currentPathFindingIndex = 0;
    }
}
