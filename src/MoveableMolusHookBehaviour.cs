/*
 * Moves a hook for a few steps, scaling it on each step, and then turns it into a throwable molus.
 * After the third completed move, EndMove rewrites the MolusBehaviour's trigger, activation mode,
 * target shape and radius, then destroys this component. The coroutine plays a sound on the first
 * move and tweens scale and position together. On the move at count 2 it also adds a shade effect,
 * ricochet particles and a ricochet sound.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class MoveableMolusHookBehaviour : MoveablePoolObjectBehaviour {
    /// <summary>
    /// Target scale for each completed-move count. The count must stay between 0 and 5, or the
    /// lookup throws.
    /// </summary>
    private float[] animationScales = {1.2f, 1.5f, 1f, 1.25f, 0.9f, 0.8f};

    public override void EndMove() {
        switch (MoveableController.NbCompletedMoves) {
            case 3:
                TransformFromMovingMolusToThrowableMolus();
                break;
        }

        base.EndMove();
    }

    private void TransformFromMovingMolusToThrowableMolus() {
        // After this, it is triggered only by a hero and is thrown along a line in its direction,
        // with radius 2.
        MoveableController.MolusBehaviour.ActivationTrigger = MolusActivationTriggerEnum.OnEncounterHeroOnly;
        MoveableController.MolusBehaviour.HeroSpecificActivationMode = HeroSpecificMolusActivationModeEnum.ThrowOnTargets;
        MoveableController.MolusBehaviour.TargettableAreaShape = TargettableAreaShapeEnum.DirectionLine;
        MoveableController.MolusBehaviour.Radius = 2;

        // Removes this component at once; base.EndMove still runs after this method returns.
        Object.DestroyImmediate(this);
    }

    protected override IEnumerator DoWaitAnimationMoveToForseen(GameView gameView) {
        MoveableController.GlobalTransform.DOKill(false);

        if (MoveableController.NbCompletedMoves == 0) {
            gameView.SoundManager.PlayFishermanSound();
        }


        float destinationScale = animationScales[MoveableController.NbCompletedMoves];
        // Scale and move share MoveDuration and run together; waiting on both keeps the coroutine
        // open until each one ends.
        Tween scaleTween = MoveableController.GlobalTransform.DOScale(destinationScale, MoveDuration);

        Vector3 dest = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(MoveableController.Item.Width,
            MoveableController.Item.Height,
            MoveableController.ForseenCoordinates,
            MoveableController.ForseenDirection);
        Tween moveTween = MoveableController.GlobalTransform.DOLocalMove(dest, MoveDuration).SetEase(Ease.InOutExpo);

        DirectionComparisonEnum directionComparison =
            GameDataHelper.CompareDirection(MoveableController.ForseenDirection, MoveableController.Item.Direction);
        if (directionComparison != DirectionComparisonEnum.Same) {
        }

        yield return moveTween.WaitForCompletion();
        yield return scaleTween.WaitForCompletion();

        if (MoveableController.NbCompletedMoves == 2) {
            WaterShadesController shadeController =
                gameObject.SafeGetComponent<WaterShadesController>(false);
            // The shade effect is optional and is skipped when no WaterShadesController is found
            // on this GameObject.
            if (shadeController != null)
                StartCoroutine(shadeController.DoShadeEffect(MoveableController.ForseenDirection, 2f));
            
            // The particles are parented to the global transform and keep their local placement,
            // since worldPositionStays is false.
            Object.Instantiate(ScriptableObjectsManager.PrefabLibrary.RicochetParticleSystem,
                MoveableController.GlobalTransform, false);
            
            if (MoveableController.NbCompletedMoves == 2)
                gameView.SoundManager.PlayRicochetSound();
        }
    }
}
