/// <summary>
/// Enumerates four achievement identifiers, with implicit values 0 through 3.
/// </summary>
public enum AchievementEnum
{
    HasThrow_Balls_5,
    HasThrow_Hooks_5,
    CaughtBy_DipNet,
    CaughtBy_Hook
}
