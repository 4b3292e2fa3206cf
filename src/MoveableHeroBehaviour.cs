/*
 * Hero movement: HeroController holds the foreseen target, and DoWaitMove animates toward it, then
 * writes the coordinates and direction to the model item. The animation plays a shade effect,
 * sprite cycling, the swim sound, a bump scale, the position tween and, when the heading changes,
 * a rotation tween. It then waits for the rotation, the move and the scale in that order.
 * GetForseenCoordinatesWhenMovingInDirection computes a target for an explicit direction through
 * the path finder.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class MoveableHeroBehaviour : AbstractMoveableBaseBehaviour
{
    protected HeroController _moveableController;

    public HeroController MoveableController
    {
        protected get { return _moveableController; }
        set { _moveableController = value; }
    }

    /// <summary>
    /// Moveable is whatever controller was assigned through MoveableController, and it stays null
    /// until then.
    /// </summary>
    public override IMoveable Moveable { get { return _moveableController; } }

    public override IEnumerator DoWaitMove(GameView gameView)
    {
        // A null target means no move this turn: nothing animates and the item keeps its place.
        if (MoveableController.ForseenCoordinates != null)
        {
            yield return StartCoroutine(DoWaitAnimationMoveToForseen(gameView));

            // The item is updated only after the animation, so the animation's comparison of
            // ForseenDirection with Item.Direction still sees the old heading.
            MoveableController.Item.Coordinates = MoveableController.ForseenCoordinates;
            MoveableController.Item.Direction = MoveableController.ForseenDirection;
        }
    }

    /// <summary>
    /// Overrides the base without calling it, but makes the same null-checked EndPathFinding call.
    /// </summary>
    public override void EndMove()
    {
        if (_pathFindingBehaviour != null)
        {
            //On informe le PathFinder qu'il a atteint sa destination
            _pathFindingBehaviour.EndPathFinding();
        }
    }

    protected virtual IEnumerator DoWaitAnimationMoveToForseen(GameView gameView)
    {
        // Kills running tweens on both transforms so a new move does not fight an unfinished one.
        MoveableController.SpritesTransform.DOKill();
        MoveableController.GlobalTransform.DOKill();

        WaterShadesController waterShadesController = gameObject.SafeGetComponent<WaterShadesController>(true);
        if (waterShadesController != null)
        {
            StartCoroutine(waterShadesController.DoShadeEffect(MoveableController.ForseenDirection, 2f));
        }

        MultipleSpritesController[] multipleSpritesControllers = MoveableController.SpritesTransform.GetComponentsInChildren<MultipleSpritesController>();
        for (int i = 0; i < multipleSpritesControllers.Length; ++i)
        {
            multipleSpritesControllers[i].GoToNextSprite(MoveDuration);
        }

        gameView.SoundManager.PlaySwimSound();

        // Grows the sprites by 10% over half the move and shrinks them back over the other half
        // through the yoyo loop; for example, MoveDuration 0.4 gives 0.2 s up and 0.2 s down.
        Vector3 destinationScale = MoveableController.SpritesTransform.localScale * 1.1f;
        Tween scaleTween = MoveableController.SpritesTransform.DOScale(destinationScale, MoveDuration / 2f).SetLoops(2, LoopType.Yoyo);

        Vector3 dest = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(MoveableController.Item.Width, MoveableController.Item.Height, MoveableController.ForseenCoordinates, MoveableController.ForseenDirection);
        Tween moveTween = MoveableController.GlobalTransform.DOLocalMove(dest, MoveDuration).SetEase(Ease.InOutExpo);

        DirectionComparisonEnum directionComparison = GameDataHelper.CompareDirection(MoveableController.ForseenDirection, MoveableController.Item.Direction);
        // A rotation is tweened only when the heading changes. A reverse uses Rotate180Duration
        // and other changes use Rotate90Duration, and any direction not listed, including None,
        // rotates to 0 degrees.
        if (directionComparison != DirectionComparisonEnum.Same)
        {
            float duration = Rotate90Duration;
            if (directionComparison == DirectionComparisonEnum.Reverse)
            {
                duration = Rotate180Duration;
            }

            Tween rotationTween;
            switch (MoveableController.ForseenDirection)
            {
                case DirectionEnum.Left:
                    rotationTween = MoveableController.SpritesTransform.DORotate(new Vector3(0, 0, 90), duration);
                    break;
                case DirectionEnum.Right:
                    rotationTween = MoveableController.SpritesTransform.DORotate(new Vector3(0, 0, -90), duration);
                    break;
                case DirectionEnum.Down:
                    rotationTween = MoveableController.SpritesTransform.DORotate(new Vector3(0, 0, 180), duration);
                    break;
                case DirectionEnum.None:
                default:
                    rotationTween = MoveableController.SpritesTransform.DORotate(new Vector3(0, 0, 0), duration);
                    break;
            }

            // The move and scale tweens are already running, so waiting on the rotation first does
            // not delay them.
            yield return rotationTween.WaitForCompletion();
        }

        yield return moveTween.WaitForCompletion();

        yield return scaleTween.WaitForCompletion();
    }

    /// <summary>
    /// Unlike GetAutoNextCoordinates, this always uses the path finder, so one is required.
    /// forceAlternative and existsAlternative pass straight through to it.
    /// </summary>
    public virtual TileCoordinates GetForseenCoordinatesWhenMovingInDirection(int currentMove, DirectionEnum nextDirection, out bool existsAlternative, bool forceAlternative = false)
    {
        existsAlternative = false;

        if (nextDirection == DirectionEnum.None)
        {
            throw new System.Exception("GetNextCoordinatesWhenMovingInDirection cannot be called with DirectionEnum equal to None");
        }

        TileCoordinates checkCoordinates = _pathFindingBehaviour.GetTransformationToGoToNextDirection(Moveable.CurrentDirection, nextDirection, out existsAlternative, forceAlternative);

        if (checkCoordinates != null)
        {
            return Moveable.CurrentCoordinates + checkCoordinates;
        }
        else
        {
            return null;
        }
    }
}
