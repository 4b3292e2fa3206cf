/// <summary>
/// Two activation modes for hero-specific molus; None is the default.
/// </summary>
public enum HeroSpecificMolusActivationModeEnum
{
    None,
    ThrowOnTargets
}
