/// <summary>
/// Five targetable area shapes, from circle and square to directional lines.
/// </summary>
public enum TargettableAreaShapeEnum
{
    Circle,
    Square,
    Cross,
    DirectionLine,
    SideLine
}
