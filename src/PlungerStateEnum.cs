/// <summary>
/// Four plunger states, from preparing to plunge to getting out.
/// </summary>
public enum PlungerStateEnum
{
    PreparingToPlung,
    WillPlung,
    Swimming,
    GettingOut
}
