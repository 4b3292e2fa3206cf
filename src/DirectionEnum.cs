/// <summary>
/// Directions as bit flags, where diagonals are ORs: UpRight is 6 (Up 4 | Right 2).
/// </summary>
[System.Flags]
public enum DirectionEnum : byte
{
    None = 0,
    Left = 1,
    Right = 2,
    Up = 4,
    Down = 8,
    UpRight = Up | Right,
    UpLeft = Up | Left,
    DownRight = Down | Right,
    DownLeft = Down | Left
}
