/*
 * Moves a wave whose moves per turn follow a three-step cycle. The wave requests depop when its
 * move is blocked or after too long on wild water. EndMove sets NbMovesPerTurn from the item's
 * completed-move count modulo 3, and the coroutine uses the same value to pick the wave sound.
 * ForseeForceOnOutOfPool counts consecutive moves on WildWater and passes every other ground type
 * to the base class.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class MoveableMolusSeaWaveBehaviour : MoveablePoolObjectBehaviour {
    [Header("SeaWave Properties")]
    public int NbMovesOnWildWater = 2;
    private int _isOnWildWaterSinceXMoves;
    /// <summary>
    /// Starting at -1 lets a first call at move 0 count as consecutive.
    /// </summary>
    private int _lastNbCompletedMoveWhenOnWildWater = -1;

    public override void EndMove() {
        // Remainder 1 gives 2 moves, remainder 2 gives 1, and remainder 0 changes nothing. For
        // example, 4 completed moves gives 4 % 3 = 1, so 2 moves.
        switch (MoveableController.Item.NbCompletedMoves % 3) {
            case 1:
                MoveableController.Item.NbMovesPerTurn = 2;
                break;
            case 2:
                MoveableController.Item.NbMovesPerTurn = 1;
                break;
        }

        base.EndMove();
    }

    protected override DirectionEnum GetAutoNextDirectionWhenFailedToMoveInDirection(int currentMove,
        DirectionEnum failedDirection) {
        // Any failed move marks the wave for depop before the base class picks a fallback
        // direction.
        MoveableController.IsRequestingDepop = true;
        return base.GetAutoNextDirectionWhenFailedToMoveInDirection(currentMove, failedDirection);
    }

    protected override void ForseeForceOnOutOfPool(GroundTypeEnum groundType) {
        if (groundType == GroundTypeEnum.WildWater) {
            // The streak grows only when exactly one more move has completed since the last
            // wild-water call; otherwise it restarts at 1. With the default 2, wild water at moves
            // 3, 4 and 5 requests depop at move 5.
            if (MoveableController.NbCompletedMoves == _lastNbCompletedMoveWhenOnWildWater + 1) {
                _isOnWildWaterSinceXMoves++;
                _lastNbCompletedMoveWhenOnWildWater++;
            } else {
                _isOnWildWaterSinceXMoves = 1;
                _lastNbCompletedMoveWhenOnWildWater = MoveableController.NbCompletedMoves;
            }

            if (_isOnWildWaterSinceXMoves > NbMovesOnWildWater)
                MoveableController.IsRequestingDepop = true;
        } else
            base.ForseeForceOnOutOfPool(groundType);
    }

    protected override IEnumerator DoWaitAnimationMoveToForseen(GameView gameView) {
        MoveableController.GlobalTransform.DOKill(false);

        MultipleSpritesController[] multipleSpritesControllers =
            MoveableController.GlobalTransform.GetComponentsInChildren<MultipleSpritesController>();
        for (int i = 0; i < multipleSpritesControllers.Length; i++)
            multipleSpritesControllers[i].GoToNextSprite(MoveDuration);

        // True on the same remainder that gives 2 moves per turn in EndMove.
        bool isAscendingSound = MoveableController.Item.NbCompletedMoves % 3 == 1;
        gameView.SoundManager.PlayWaveSound(isAscendingSound);

        Vector3 dest = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(MoveableController.Item.Width,
            MoveableController.Item.Height,
            MoveableController.ForseenCoordinates,
            MoveableController.ForseenDirection);
        Tween moveTween = MoveableController.GlobalTransform.DOLocalMove(dest, MoveDuration).SetEase(Ease.InOutExpo);

        DirectionComparisonEnum directionComparison =
            GameDataHelper.CompareDirection(MoveableController.ForseenDirection, MoveableController.Item.Direction);
        if (directionComparison != DirectionComparisonEnum.Same) {
            float duration = Rotate90Duration;
            if (directionComparison == DirectionComparisonEnum.Reverse) duration = Rotate180Duration;
            Tween rotationTween;
            // Absolute Z angles: Left 90, Right -90, Down 180, otherwise 0.
            switch (MoveableController.ForseenDirection) {
                case DirectionEnum.Left:
                    rotationTween = MoveableController.GlobalTransform.DORotate(new Vector3(0f, 0f, 90f), duration);
                    break;
                case DirectionEnum.Right:
                    rotationTween = MoveableController.GlobalTransform.DORotate(new Vector3(0f, 0f, -90f), duration);
                    break;
                case DirectionEnum.Down:
                    rotationTween = MoveableController.GlobalTransform.DORotate(new Vector3(0f, 0f, 180f), duration);
                    break;
                default:
                    rotationTween = MoveableController.GlobalTransform.DORotate(new Vector3(0f, 0f, 0f), duration);
                    break;
            }

            yield return rotationTween.WaitForCompletion();
        }

        yield return moveTween.WaitForCompletion();
    }
}
