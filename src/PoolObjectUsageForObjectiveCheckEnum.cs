/// <summary>
/// Three usage states of a pool object for objective checks: picked up, not used, used.
/// </summary>
public enum PoolObjectUsageForObjectiveCheckEnum
{
    PickUp,
    NotUsed,
    Used
}
