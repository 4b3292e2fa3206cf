/*
 * Whether a character collision is allowed or forbidden; Allow is the default.
 */
using UnityEngine;

public enum PoolCharacterCollisionTypeEnum
{
    Allow,
    Forbidden
}
