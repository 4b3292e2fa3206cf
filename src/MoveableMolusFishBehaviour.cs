/*
 * Animates a pool creature's move. It stops leftover tweens on its transform, advances each child
 * MultipleSpritesController over MoveDuration and plays the fish sound. It then starts a position
 * tween and, if the foreseen heading differs from the item's, a rotation tween. The coroutine
 * finishes only when both have completed.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class MoveableMolusFishBehaviour : MoveablePoolObjectBehaviour {
    protected override IEnumerator DoWaitAnimationMoveToForseen(GameView gameView) {
        MoveableController.GlobalTransform.DOKill(false);

        MultipleSpritesController[] multipleSpritesControllers =
            MoveableController.GlobalTransform.GetComponentsInChildren<MultipleSpritesController>();
        for (int i = 0; i < multipleSpritesControllers.Length; i++)
            multipleSpritesControllers[i].GoToNextSprite(MoveDuration);

        gameView.SoundManager.PlayFishSound();

        Vector3 dest = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(MoveableController.Item.Width,
            MoveableController.Item.Height,
            MoveableController.ForseenCoordinates,
            MoveableController.ForseenDirection);
        // Started before the rotation so the two overlap; it is awaited last.
        Tween moveTween = MoveableController.GlobalTransform.DOLocalMove(dest, MoveDuration).SetEase(Ease.InOutExpo);

        DirectionComparisonEnum directionComparison =
            GameDataHelper.CompareDirection(MoveableController.ForseenDirection, MoveableController.Item.Direction);
        // Compares the foreseen heading with the current one. Reverse picks Rotate180Duration, and
        // any other difference picks Rotate90Duration.
        if (directionComparison != DirectionComparisonEnum.Same) {
            float duration = Rotate90Duration;
            if (directionComparison == DirectionComparisonEnum.Reverse) duration = Rotate180Duration;
            Tween rotationTween;
            // Angles are absolute about Z: Left ends at 90, Right at -90, Down at 180, and
            // anything else, Up included, at 0.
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
