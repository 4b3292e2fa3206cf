/*
 * Extends the restricted receiver contract with turn skipping and moves-per-turn updates.
 */
using UnityEngine;

public interface IMolusEffectReceiver : IMolusEffectReceiverRestricted
{
    void UpdateSkipXTurnsMolusEffectOffset(int nbTurnsToSkip);
    void ForceSkipTurnsForever();
    void UpdateNbMovesPerTurn(int NbMovesPerTurn);
}
