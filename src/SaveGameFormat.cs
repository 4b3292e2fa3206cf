/*
 * Save serialization format, JSON or binary; JSON is the default.
 */
using UnityEngine;

public enum SaveGameFormat
{
    JSON,
    Binary
}
