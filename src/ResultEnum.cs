/// <summary>
/// Game result: None as the zero default, or Win or Lost.
/// </summary>
public enum ResultEnum
{
    None,
    Win,
    Lost
}
