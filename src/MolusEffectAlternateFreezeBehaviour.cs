/*
 * Freezes the receiver for MoveEveryXTurns - 1 turns, lets it move once, then freezes it again,
 * repeating this cycle. Example with MoveEveryXTurns 3: Apply skips 2 turns. Countdown calls then
 * raise the counter to 1, where DoNotCountDown blocks the decrement, and to 2, where it is
 * allowed. At 3 the freeze is reapplied with the counter back at 0, which blocks that decrement
 * too. The remaining turns therefore drop once per cycle.
 */
using System;

public class MolusEffectAlternateFreezeBehaviour : AbstractMolusEffectBaseBehaviour
{
    public ushort MoveEveryXTurns;

    private int _currentMoveCounter;

    protected override void CheckRulesConsistency()
    {
        base.CheckRulesConsistency();

        // Accepts values 2 through 9 only.
        if (MoveEveryXTurns < 2 || MoveEveryXTurns > 9)
        {
            throw new System.Exception("RULE CONSISTENCY VIOLATION : A MolusEffectAlternateFreezeBehaviour cannot move less than every 2 turns and more then every 9 turns. Incriminated :" + gameObject.name);
        }
    }

    protected override void CloneFrom(AbstractMolusEffectBaseBehaviour effect)
    {
        base.CloneFrom(effect);
        // The item's effect must be of this same type for the cast to give a usable source.
        MolusEffectAlternateFreezeBehaviour sourceEffect = effect as MolusEffectAlternateFreezeBehaviour;

        MoveEveryXTurns = sourceEffect.MoveEveryXTurns;
    }

    public override void Apply(bool receiverIsMoving, GameView gameView)
    {
        base.Apply(receiverIsMoving, gameView);      
        ApplyFreezeForXTurns();       
    }

   public override void CountDownFromRemainingTurns()
    {   
        if (!HasEffectJustAppliedWithinReceiverTurn)
        {
            _currentMoveCounter++;
            if (_currentMoveCounter >= MoveEveryXTurns)
            {
                ApplyFreezeForXTurns();
            }

            // Checked before base.CountDownFromRemainingTurns, so the flag is consumed within this
            // same call.
            if (_currentMoveCounter != (MoveEveryXTurns-1)) { DoNotCountDownNextTurnFromRemainingTurns = true; }
        }

        base.CountDownFromRemainingTurns();
    }

    private void ApplyFreezeForXTurns()
    {
        _currentMoveCounter = 0;
        UpdateReceiverSkipXTurns(MoveEveryXTurns - 1);
    }
}
