/// <summary>
/// Four ways two directions can relate; Same is the zero default.
/// </summary>
public enum DirectionComparisonEnum
{
    Same,
    Reverse,
    ClockWise,
    CounterClockWise
}
