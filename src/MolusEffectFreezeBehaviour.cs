/*
 * Freezes the receiver for LastForXTurns turns and adds an impact particle and a freeze look.
 * Withdraw removes the look before base clears the skip offset.
 */
using UnityEngine;

public class MolusEffectFreezeBehaviour : AbstractMolusEffectBaseBehaviour
{
    public override void Apply(bool receiverIsMoving,GameView gameView)
    {
        base.Apply(receiverIsMoving,gameView);
        // With false, the particle keeps its local offset under the receiver's sprite.
        Instantiate(ScriptableObjectsManager.PrefabLibrary.ImpactParticleSystem, Receiver.MolusEffectReceiverVisualBehaviour.ReceiverSprite.transform,false);
        Receiver.MolusEffectReceiverVisualBehaviour.ApplyVisualEffectFreezeOnReceiver(gameView);
        UpdateReceiverSkipXTurns(LastForXTurns);
    }

    public override void Withdraw()
    {
        Receiver.MolusEffectReceiverVisualBehaviour.WithdrawVisualEffectFreezeFromReceiver();
        base.Withdraw();
    }
}
