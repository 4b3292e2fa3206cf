/// <summary>
/// A speed effect that gives its receiver NbMovesPerTurn moves per turn; CheckRulesConsistency
/// limits that value to the range 2 to 9. Apply saves the receiver's current count, sets the new
/// one and adds the speed particles. Withdraw removes the particles and restores the saved count,
/// so it must follow an Apply. CloneFrom copies NbMovesPerTurn from another effect of this type.
/// </summary>
public class MolusEffectXMovesPerTurnBehaviour : AbstractMolusEffectBaseBehaviour
{
    public int NbMovesPerTurn;

    private int _backupReceiverNbMovesPerTurn;

    protected override void CheckRulesConsistency()
    {
        base.CheckRulesConsistency();

        if (NbMovesPerTurn < 2 || NbMovesPerTurn > 9)
        {
            throw new System.Exception("RULE CONSISTENCY VIOLATION : A MolusEffectXMovesPerTurnBehaviour cannot have less than 2 moves and more then 9 moves per turn. Incriminated :" + gameObject.name);
        }
    }

    protected override void CloneFrom(AbstractMolusEffectBaseBehaviour effect)
    {
        base.CloneFrom(effect);

        NbMovesPerTurn = ((MolusEffectXMovesPerTurnBehaviour)effect).NbMovesPerTurn;
    }

    public override void Apply(bool receiverIsMoving, GameView gameView)
    {
        base.Apply(receiverIsMoving, gameView);

        _backupReceiverNbMovesPerTurn = Receiver.NbMovesPerTurn;

        UpdateReceiverNbMovesPerTurn(NbMovesPerTurn, false);

        Receiver.MolusEffectReceiverVisualBehaviour.ApplyVisualEffectSpeedOnReceiver(gameView);
    }

    public override void Withdraw()
    {
        Receiver.MolusEffectReceiverVisualBehaviour.WithdrawVisualEffectSpeedFromReceiver();

        UpdateReceiverNbMovesPerTurn(_backupReceiverNbMovesPerTurn, false);

        base.Withdraw();
    }
}
