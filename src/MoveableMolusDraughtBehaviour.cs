/*
 * Animates a depopable pool object's move without turning it. It stops leftover tweens, advances
 * each child sprite controller, plays the draught sound and waits for a position tween to the
 * foreseen tile.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class MoveableMolusDraughtBehaviour : MoveableDepopablePoolObjectBehaviour {
    protected override IEnumerator DoWaitAnimationMoveToForseen(GameView gameView) {
        MoveableController.GlobalTransform.DOKill(false);

        MultipleSpritesController[] multipleSpritesControllers =
            MoveableController.GlobalTransform.GetComponentsInChildren<MultipleSpritesController>();
        for (int i = 0; i < multipleSpritesControllers.Length; i++)
            multipleSpritesControllers[i].GoToNextSprite(MoveDuration);

        gameView.SoundManager.PlayDraughtSound();

        Vector3 dest = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(MoveableController.Item.Width,
            MoveableController.Item.Height,
            MoveableController.ForseenCoordinates,
            MoveableController.ForseenDirection);
        // The foreseen heading is used only to place the item; no rotation tween is made here.
        Tween moveTween = MoveableController.GlobalTransform.DOLocalMove(dest, MoveDuration).SetEase(Ease.InOutExpo);

        yield return moveTween.WaitForCompletion();
    }
}
