/*
 * Three level environments; SwimmingPool comes first and is the zero default.
 */
using UnityEngine;

public enum LevelEnvironmentEnum
{
    SwimmingPool,
    River,
    Sea
}
