/// <summary>
/// Movement types; Slide is the only member and so the default.
/// </summary>
public enum MoveTypeEnum
{
    Slide
}
