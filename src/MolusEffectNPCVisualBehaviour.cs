/*
 * NPC visuals: once the base adds the freeze overlay, tints it with FrozenEffectColor.
 */
using UnityEngine;

public class MolusEffectNPCVisualBehaviour : AbstractMolusEffectReceiverBaseVisualBehaviour
{
    public override void ApplyVisualEffectFreezeOnReceiver(GameView gameView)
    {
        base.ApplyVisualEffectFreezeOnReceiver(gameView);

        _effectFreezeOnReceiver.SetColor(FrozenEffectColor, true);
    }
}
