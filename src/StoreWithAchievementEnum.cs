/*
 * Three store identifiers; AppStore comes first and is the zero default.
 */
using UnityEngine;

public enum StoreWithAchievementEnum
{
    AppStore,
    GooglePlay,
    Steam
}
