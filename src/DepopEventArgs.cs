/*
 * Event data that reports which PoolObjectDepopTypeEnum value caused a depop.
 */
using System;

/// <summary>
/// Args for the Depop Event.
/// </summary>
public class DepopEventArgs : EventArgs
{
    public PoolObjectDepopTypeEnum DepopType;

    public DepopEventArgs(PoolObjectDepopTypeEnum depopType)
    {
        DepopType = depopType;
    }
}
