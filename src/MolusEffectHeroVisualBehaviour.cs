/*
 * Hero-specific visuals: holds the prefabs swapped in by size-change effects, and tints the freeze
 * overlay with FrozenEffectColor once the base has added it.
 */
using UnityEngine;

public class MolusEffectHeroVisualBehaviour : AbstractMolusEffectReceiverBaseVisualBehaviour
{
    [Header("Size 1x2 MolusEffect")]
    public GameObject OnPoolBoardPrefab;
    public GameObject OnKayakPrefab;

    [Header("Size 2x1 MolusEffect")]
    public GameObject PoolNoodlePrefab;

    protected override void CheckRulesConsistency()
    {
        base.CheckRulesConsistency();
    }

    public override void ApplyVisualEffectFreezeOnReceiver(GameView gameView)
    {
        base.ApplyVisualEffectFreezeOnReceiver(gameView);

        _effectFreezeOnReceiver.SetColor(FrozenEffectColor, true);
    }
}
