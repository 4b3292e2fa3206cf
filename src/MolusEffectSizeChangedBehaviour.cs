/*
 * A size-change effect that swaps the hero's prefab for a board, kayak or noodle variant and
 * restores the previous prefab when withdrawn. Setup captures the molus position and facing, which
 * Apply uses to place the new prefab, so Setup must run before Apply. Applying it to a receiver
 * whose visual is not MolusEffectHeroVisualBehaviour throws.
 */
using UnityEngine;

public class MolusEffectSizeChangedBehaviour : AbstractMolusEffectBaseBehaviour
{
    public SizeChangeMolusEffectTypeEnum SizeChangedType;

    /// <summary>
    /// Receiver prefab saved by Apply and put back by Withdraw; it is null until Apply runs.
    /// </summary>
    private GameObject _backupReceiverPrefab;

    private DirectionEnum _molusDirection;
    private TileCoordinates _molusCoordinates;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _backupReceiverPrefab = null;
    }

    public override void Setup(IMolusEffectReceiver receiver, MolusBaseBehaviour molus)
    {
        base.Setup(receiver, molus);

        _molusDirection = molus.MolusDirection;
        _molusCoordinates = molus.MolusCoordinates;
    }

    protected override void CloneFrom(AbstractMolusEffectBaseBehaviour effect)
    {
        base.CloneFrom(effect);

        // The cast requires the source effect to be a MolusEffectSizeChangedBehaviour.
        SizeChangedType = ((MolusEffectSizeChangedBehaviour)effect).SizeChangedType;
    }

    public override void Apply(bool receiverIsMoving, GameView gameView)
    {
        base.Apply(receiverIsMoving, gameView);

        MolusEffectHeroVisualBehaviour heroVisual = Receiver.MolusEffectReceiverVisualBehaviour as MolusEffectHeroVisualBehaviour;
        if (heroVisual != null)
        {
            _backupReceiverPrefab = Receiver.Prefab;

            GameObject sizeChangedPrefab = null;
            // Each size type maps to one prefab field on the hero visual.
            switch (SizeChangedType)
            {
                case SizeChangeMolusEffectTypeEnum.Size1x2PoolBoard:
                    sizeChangedPrefab = heroVisual.OnPoolBoardPrefab;
                    break;
                case SizeChangeMolusEffectTypeEnum.Size1x2Kayak:
                    sizeChangedPrefab = heroVisual.OnKayakPrefab;
                    break;
                case SizeChangeMolusEffectTypeEnum.Size2x1PoolNoodle:
                    sizeChangedPrefab = heroVisual.PoolNoodlePrefab;
                    break;
            }

            // The new prefab is placed at the molus coordinates and facing captured in Setup, not
            // at the receiver's current ones.
            Receiver.UpdatePrefabAtNewCoordinatesAndDirection(sizeChangedPrefab, _molusCoordinates, _molusDirection);

            Receiver.MolusEffectReceiverVisualBehaviour.ApplyVisualEffectSizeChangedOnReceiver(gameView);
        }
        else
        {
            throw new System.Exception("A MolusEffect BOARD cannot apply to a NPC, only on Hero");
        }
    }

    public override void Withdraw()
    {
        // The prefab is restored before the base withdraw runs.
        Receiver.UpdatePrefab(_backupReceiverPrefab);

        base.Withdraw();
    }
}
