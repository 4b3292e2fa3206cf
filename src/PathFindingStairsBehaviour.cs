/*
 * Walks a staircase. Each time the counter reaches Step it turns, alternating clockwise and
 * counter-clockwise, with the first turn on the side set by StartClockWise. A blocked move always
 * reverses, and with StairOnObstacle it also flips the stored turn side.
 */
using UnityEngine;
using System;

[DisallowMultipleComponent]
public class PathFindingStairsBehaviour : PathFindingBaseBehaviour 
{
    public bool StartClockWise = true;
    public bool StairOnObstacle = true;
    public int Step;

    /// <summary>
    /// Starts at -1, so the first cycle is one call longer: -1, 0 and so on to Step, then 0 to Step
    /// after that.
    /// </summary>
    private int _currentPathFindingIndex = -1;
    private DirectionComparisonEnum _lastDirectionChange = DirectionComparisonEnum.Same;
    
    public override DirectionEnum GetAutoNextDirection(int currentMove, DirectionEnum currentDirection)
    {
        if(_currentPathFindingIndex == Step)
        {
            // Same is only the starting value. It is replaced by the opposite of the first turn,
            // so that the flip below yields the StartClockWise side.
            if(_lastDirectionChange == DirectionComparisonEnum.Same)
                _lastDirectionChange = StartClockWise ? DirectionComparisonEnum.CounterClockWise : DirectionComparisonEnum.ClockWise;

            _lastDirectionChange = (_lastDirectionChange == DirectionComparisonEnum.CounterClockWise) ? DirectionComparisonEnum.ClockWise : DirectionComparisonEnum.CounterClockWise;

            return GameDataHelper.TransformDirection(currentDirection, _lastDirectionChange);
        }
        else
            return base.GetAutoNextDirection(currentMove, currentDirection);
    }
    
    public override DirectionEnum GetAutoNextDirectionWhenFailedToMoveInDirection(int currentMove, DirectionEnum failedDirection)
    {
        if(StairOnObstacle)
        {
            if(_lastDirectionChange == DirectionComparisonEnum.Same)
                _lastDirectionChange = (StartClockWise) ? DirectionComparisonEnum.CounterClockWise : DirectionComparisonEnum.ClockWise;

            // Example with StartClockWise: the first turn is clockwise. An obstacle then flips the
            // record to counter-clockwise, so the next turn is clockwise again.
            _lastDirectionChange = (_lastDirectionChange == DirectionComparisonEnum.CounterClockWise) ? DirectionComparisonEnum.ClockWise : DirectionComparisonEnum.CounterClockWise;
            
            return GameDataHelper.TransformDirection(failedDirection, DirectionComparisonEnum.Reverse);
        }
        else
            return base.GetAutoNextDirectionWhenFailedToMoveInDirection(currentMove, failedDirection);
    }
    
    public override void EndPathFinding()
    {
        _currentPathFindingIndex ++;
        if(_currentPathFindingIndex > Step)
            _currentPathFindingIndex = 0;
    }
}
