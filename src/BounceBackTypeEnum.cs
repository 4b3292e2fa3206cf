/// <summary>
/// Three bounce-back outcomes; None is 0 and thus the default.
/// </summary>
public enum BounceBackTypeEnum
{
    None,
    BounceBackAndGetDestroyed,
    BounceBackAndWait
}
