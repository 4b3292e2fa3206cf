/// <summary>
/// Declares the two board input modes, with implicit values 0 and 1.
/// </summary>
public enum BoardInputModeEnum
{
    ListenToDirection,
    ListenToTarget
}
