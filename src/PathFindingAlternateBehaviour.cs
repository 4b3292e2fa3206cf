/*
 * Alternates between no offset and the base offset. The counter starts at 1 and EndPathFinding
 * flips it between 1 and 0.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class PathFindingAlternateBehaviour : PathFindingBaseBehaviour 
{
    private int _currentPathFindingIndex = 1;
    
    public override TileCoordinates GetTransformationToGoToNextDirection(DirectionEnum currentDirection, DirectionEnum nextDirection, out bool existsAlternative, bool forceAlternative = false)
    {
        if(_currentPathFindingIndex == 0)
            return base.GetTransformationToGoToNextDirection(currentDirection, nextDirection, out existsAlternative, forceAlternative);

        // While the counter is 1, which includes every call before the first EndPathFinding, the
        // result is null and no alternative is offered.
        existsAlternative = false;
        return null;
    }
    
    public override void EndPathFinding()
    {
        _currentPathFindingIndex ++;
        if(_currentPathFindingIndex > 1)
            _currentPathFindingIndex = 0;
    }
}
