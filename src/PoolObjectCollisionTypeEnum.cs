/// <summary>
/// Four pool-object collision outcomes; Forbidden is zero and thus the default.
/// </summary>
public enum PoolObjectCollisionTypeEnum
{
    Forbidden,
    Pickup,
    Apply,
    Ignore
}
