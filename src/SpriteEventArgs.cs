/*
 * Event data wrapping a single Sprite reference for handlers; the field is public, can be
 * reassigned, and may be null.
 */
using System;
using UnityEngine;

/// <summary>
/// Sprite event args.
/// </summary>
internal class SpriteEventArgs : EventArgs
{
    // =================================
    // Accessors

    public Sprite Sprite;

    // =================================================================================
    // CONSTRUCTORS
    // =================================================================================

    public SpriteEventArgs(Sprite sprite)
    {
        Sprite = sprite;
    }
}
