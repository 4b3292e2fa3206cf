/*
 * Three molus triggers: meeting any character, meeting only the hero, or manual activation.
 */
using UnityEngine;

public enum MolusActivationTriggerEnum
{
    OnEncounterAnyCharacter,
    OnEncounterHeroOnly,
    ByPlayerManualActivation
}
