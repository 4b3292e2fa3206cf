/// <summary>
/// Explicit values 1, 3 and 5, so the zero default matches no member.
/// </summary>
public enum PathFindingOnObstacleEnum
{
    Stop = 1,
    Force = 3,
    AttemptNewDirection = 5
}
