/*
 * Four reasons a pool object depops: NPC or hero encounters, dumping, or self-request.
 */
using UnityEngine;

public enum PoolObjectDepopTypeEnum
{
    EncounterNPC,
    EncounterHero,
    Dump,
    SelfRequest
}
