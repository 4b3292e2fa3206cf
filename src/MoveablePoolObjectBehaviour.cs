/*
 * Animates a pool object that moves across tiles each turn. DoWaitMove picks one of three
 * animations: stay put when there is no forseen tile, bounce back when a frontal crash is forseen,
 * or move and turn toward the forseen tile. Only the plain move commits the forseen coordinates
 * and direction to the tile item, and only after its animation ends. Being forced out of the pool
 * only raises the controller's depop request.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

public class MoveablePoolObjectBehaviour : AbstractMoveableAIBaseBehaviour {

    /// <summary>
    /// Read and written through the virtual MoveableController property, and exposed as IMoveable
    /// through Moveable.
    /// </summary>
    protected PoolObjectController _moveableController;

    public virtual PoolObjectController MoveableController {
        protected get {
            return _moveableController;
        }
        set {
            _moveableController = value;
        }
    }

    public override IEnumerator DoWaitMove(GameView gameView) {
        // Nothing animates when the controller will not complete its move.
        if (MoveableController.WillCompleteMove) {
            if (MoveableController.ForseenCoordinates != null) {
                if (MoveableController.ForseenBounceBackFromFrontalCrash == BounceBackTypeEnum.None) {
                    yield return StartCoroutine(DoWaitAnimationMoveToForseen(gameView));

                    // Written only after the animation, so the animation still sees the old Item
                    // values, e.g. in its direction comparison.
                    MoveableController.Item.Coordinates = MoveableController.ForseenCoordinates;
                    MoveableController.Item.Direction = MoveableController.ForseenDirection;
                }
                else {
                    // A bounce back leaves the item's coordinates and direction unchanged.
                    yield return StartCoroutine(DoWaitAnimationBounceBack(gameView));
                }
            }
            else {
                yield return StartCoroutine(DoWaitAnimationStayPut(gameView));
            }
        }
    }

    public override IMoveable Moveable {
        get {
            return _moveableController;
        }
    }

    protected virtual IEnumerator DoWaitAnimationStayPut(GameView gameView) {
        MoveableController.GlobalTransform.DOKill();
        MultipleSpritesController[] multipleSpritesControllers = MoveableController.GlobalTransform.GetComponentsInChildren<MultipleSpritesController>();

        for (int i = 0; i < multipleSpritesControllers.Length; i++) {
            multipleSpritesControllers[i].GoToNextSprite(StayPutDuration);
        }

        Vector3 destinationScale = MoveableController.GlobalTransform.localScale * StayPutBumpScale;
        // Two yoyo loops of half StayPutDuration each, e.g. scale 1.0 to 1.2 and back over the
        // whole duration with a bump of 1.2.
        Tween scaleTween = MoveableController.GlobalTransform.DOScale(destinationScale, StayPutDuration / 2.0f).SetLoops(2, LoopType.Yoyo);

        yield return scaleTween.WaitForCompletion();
    }

    /// <summary>
    /// 
    /// CAREFUL : Any change here should be carefully tested against MoveablePoolContentBehaviour (same code duplicated)
    /// 
    /// </summary>
    protected virtual IEnumerator DoWaitAnimationMoveToForseen(GameView gameView) {
        MoveableController.GlobalTransform.DOKill();

        MultipleSpritesController[] multipleSpritesControllers = MoveableController.GlobalTransform.GetComponentsInChildren<MultipleSpritesController>();

        for (int i = 0; i < multipleSpritesControllers.Length; i++) {
            multipleSpritesControllers[i].GoToNextSprite(MoveDuration);
        }

        Vector3 dest = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(MoveableController.Item.Width, MoveableController.Item.Height, MoveableController.ForseenCoordinates, MoveableController.ForseenDirection);
        // The move tween starts at once, so any rotation below runs alongside it; the method ends
        // when both have finished.
        Tween moveTween = MoveableController.GlobalTransform.DOLocalMove(dest, MoveDuration).SetEase(Ease.InOutExpo);

        DirectionComparisonEnum directionComparison = GameDataHelper.CompareDirection(MoveableController.ForseenDirection, MoveableController.Item.Direction);

        if (directionComparison != DirectionComparisonEnum.Same) {
            // Pool Objects tile do not change of direction but have directional sprites (e.g the wrenchs) : they must be able to be rendered correctly even if their tile data have not been updated
            // CAREFUL : Any change here should be carefully tested against MoveableNPCPlungerBehaviour (same code duplicated)

            float duration = Rotate90Duration;
            if (directionComparison == DirectionComparisonEnum.Reverse) {
                duration = Rotate180Duration;
            }

            Tween rotationTween;

            // Absolute z angles on the global transform: Left 90, Right -90, Down 180, anything
            // else 0.
            switch (MoveableController.ForseenDirection) {
                case DirectionEnum.Left:
                    rotationTween = MoveableController.GlobalTransform.DORotate(new Vector3(0.0f, 0.0f, 90.0f), duration);
                    break;
                case DirectionEnum.Right:
                    rotationTween = MoveableController.GlobalTransform.DORotate(new Vector3(0.0f, 0.0f, -90.0f), duration);
                    break;
                case DirectionEnum.Down:
                    rotationTween = MoveableController.GlobalTransform.DORotate(new Vector3(0.0f, 0.0f, 180.0f), duration);
                    break;
                case DirectionEnum.None:
                default:
                    rotationTween = MoveableController.GlobalTransform.DORotate(new Vector3(0.0f, 0.0f, 0.0f), duration);
                    break;
            }

            yield return rotationTween.WaitForCompletion();
        }

        yield return moveTween.WaitForCompletion();
    }

    /// <summary>
    /// 
    /// CAREFUL : Any change here should be carefully tested against MoveablePoolContentBehaviour (same code duplicated)
    /// 
    /// </summary>
    protected virtual IEnumerator DoWaitAnimationBounceBack(GameView gameView) {
        MoveableController.GlobalTransform.DOKill();

        // World position captured before any tween; the particles are placed here later.
        Vector3 startPos = transform.position;
        // The moves are local, as the tile positions are.
        Vector3 startLocalPos = MoveableController.GlobalTransform.localPosition;
        float duration = ScriptableObjectsManager.Settings.AnimationBounceBackMoveDuration;

        Vector3 destPos = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(MoveableController.Item.Width, MoveableController.Item.Height, MoveableController.ForseenCoordinates, MoveableController.ForseenDirection);
        // Only a quarter of the way toward the blocked tile, e.g. x 0.25 when starting at 0 with
        // the tile at 1.
        Vector3 middlePos = startLocalPos + (destPos - startLocalPos) * 0.25f;

        MoveableController.GlobalTransform.DOLocalMove(middlePos, duration).SetEase(Ease.InOutExpo);

        float bumpDuration = ScriptableObjectsManager.Settings.AnimationBounceBackScaleDuration;
        Vector3 scale = MoveableController.GlobalTransform.localScale;
        scale = new Vector3(1.5f * scale.x, 0.5f * scale.y, scale.z);
        // Squash to 150% width and 50% height and back, starting halfway through the forward move;
        // each half takes bumpDuration / 2.
        MoveableController.GlobalTransform.DOScale(scale, bumpDuration / 2.0f).SetLoops(2, LoopType.Yoyo).SetDelay(duration / 2.0f);

        gameView.SoundManager.PlayNPCHitSound(2.5f);

        // The return waits for the forward move and the squash, duration + bumpDuration, then
        // lasts duration.
        Tween moveBackTween = MoveableController.GlobalTransform.DOLocalMove(startLocalPos, duration).SetEase(Ease.InOutExpo).SetDelay(duration + bumpDuration).SetEase(Ease.OutExpo);

        yield return moveBackTween.WaitForCompletion();

        // Particles appear only after the object is back at its start, under the pool layer with a
        // random z rotation.
        GameObject particles = Instantiate(ScriptableObjectsManager.PrefabLibrary.DrownParticleSystem);
        particles.transform.SetParent(gameView.PoolLayer.transform, false);
        particles.transform.rotation = Quaternion.Euler(0.0f, 0.0f, UnityEngine.Random.Range(0, 360));
        particles.transform.position = startPos;

        // Limiting particles particles amount
        ParticleSystem particlesPS = particles.GetComponent<ParticleSystem>();
        // Emission drops to 60% of the prefab's rate.
        particlesPS.SetEmissionRateOverTime(particlesPS.GetEmissionRateOverTime() * 0.6f);

        float particlesDuration = 1.0f + UnityEngine.Random.Range(0.0f, 1.0f);
        Vector3 endScale = particles.transform.localScale;
        // Particles grow from zero to their prefab scale between 0.6 s and 0.8 s. They then shrink
        // to zero over particlesDuration + 0.8, which is 1.8 to 2.8 s.
        particles.transform.localScale = Vector3.zero;
        float scaleInDuration = 0.8f;
        particles.transform.DOScale(endScale, 0.2f).SetDelay(scaleInDuration - 0.2f);
        particles.transform.DOScale(0.0f, particlesDuration + scaleInDuration).SetDelay(scaleInDuration).SetEase(Ease.InCirc);
    }

    protected override void ForseeStopByOutOfPool(GroundTypeEnum groundType) {
        // NOTHING TO DO
    }

    protected override void ForseeForceOnOutOfPool(GroundTypeEnum groundType) {
        // A forced exit is handled by requesting a depop instead of animating.
        MoveableController.IsRequestingDepop = true;
    }
}
