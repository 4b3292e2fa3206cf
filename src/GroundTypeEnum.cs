/*
 * Four ground categories, with Unknown as the zero default value.
 */
using UnityEngine;

public enum GroundTypeEnum
{
    Unknown,
    RaisedGround,
    WildWater,
    WaterFloor
}
