/*
 * Event data wrapping a single integer for handlers; the value is a public field that any handler
 * can change.
 */
using System;

/// <summary>
/// Args for the Int Event.
/// </summary>
internal class IntEventArgs : EventArgs
{
    // =================================
    // Accessors

    public int Value;

    // =================================================================================
    // CONSTRUCTORS
    // =================================================================================

    public IntEventArgs(int value)
    {
        Value = value;
    }
}
