/// <summary>
/// Nine entity categories; Water comes first and is the zero default.
/// </summary>
public enum EntityTypeEnum
{
    Water,
    Ground,
    Decoration,
    Swimmer,
    Object,
    Corner,
    Line,
    Hero,
    Portal
}
