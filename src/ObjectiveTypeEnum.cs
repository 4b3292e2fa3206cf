/*
 * Three objective kinds: pick up, use, or don't use.
 */
using UnityEngine;

public enum ObjectiveTypeEnum
{
    PickUp,
    Use,
    DontUse
}
