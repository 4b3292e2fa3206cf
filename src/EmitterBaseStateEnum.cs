/*
 * Seven emitter states, from preparing to emit through depop to Stopped.
 */
using UnityEngine;

public enum EmitterBaseStateEnum
{
    PreparingToEmit,
    WillEmit,
    IsEmitting,
    WaitingForDepop,
    EmittedIsDepopping,
    EmittedIsSelfDepopping,
    Stopped
}
