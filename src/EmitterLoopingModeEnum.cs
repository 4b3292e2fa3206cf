/*
 * Five emitter looping modes: stop or loop after emission or after depops.
 */
using UnityEngine;

public enum EmitterLoopingModeEnum
{
    StopAfterEmission,
    LoopAfterEmission,
    StopAfterAnyDepop,
    LoopAfterAnyDepop,
    LoopAfterEmittedSelfDepopOnly
}
