/*
 * Steers a pool object along a fixed looping path. On each move it turns by one entry of
 * _directionTransforms and steps by one entry of a world-offset table, and both entries are picked
 * by _currentBoomerangIndex. Assigning MoveableController rotates the offset table to the
 * controller's heading at that moment, so the path keeps its shape whichever way the object faces.
 * EndMove moves the shared index on after each move, wrapping after the last entry, and sets the
 * item to three moves per turn once four moves are complete. The animation coroutine plays a sound
 * and tweens the position, plus a rotation when the heading changes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MoveableMolusBoomerangBehaviour : MoveableDepopablePoolObjectBehaviour {
    /// <summary>
    /// Position in the two 13-entry path tables. Both GetAuto methods read it during a move, and
    /// only EndMove moves it on, so both see the same step within one move.
    /// </summary>
    private int _currentBoomerangIndex;
    /// <summary>
    /// Holds _worldCoordinatesTransforms rotated to the heading at assignment time. It stays null
    /// until MoveableController is set, so the setter must run before GetAutoNextCoordinates.
    /// </summary>
    private List<DirectionEnum> _comparedWorldCoordinatesTransforms;

    /// <summary>
    /// The heading the offset table is written for. The setter compares it with the controller's
    /// heading to find how far to rotate the table.
    /// </summary>
    private DirectionEnum _referenceDirectionForTransforms = DirectionEnum.Up;

    /// <summary>
    /// Per-step tile offsets, written as if the object starts facing Up. Entry i pairs with
    /// _directionTransforms[i], so both tables must keep the same length, because EndMove wraps on
    /// _directionTransforms.Length alone.
    /// </summary>
    private DirectionEnum[] _worldCoordinatesTransforms =
    {
DirectionEnum.Up,
DirectionEnum.UpRight,
DirectionEnum.UpRight,
DirectionEnum.Up,
DirectionEnum.Up,
DirectionEnum.UpLeft,
DirectionEnum.Left,
DirectionEnum.Left,
DirectionEnum.DownLeft,
DirectionEnum.Down,
DirectionEnum.Down,
DirectionEnum.DownRight,
DirectionEnum.DownRight
};

    /// <summary>
    /// Per-step turn applied to the current heading; it is the turn that goes with the offset at
    /// the same index.
    /// </summary>
    private DirectionComparisonEnum[] _directionTransforms =
    {
DirectionComparisonEnum.Same,
DirectionComparisonEnum.ClockWise,
DirectionComparisonEnum.CounterClockWise,
DirectionComparisonEnum.Same,
DirectionComparisonEnum.Same,
DirectionComparisonEnum.CounterClockWise,
DirectionComparisonEnum.Same,
DirectionComparisonEnum.Same,
DirectionComparisonEnum.CounterClockWise,
DirectionComparisonEnum.Same,
DirectionComparisonEnum.Same,
DirectionComparisonEnum.CounterClockWise,
DirectionComparisonEnum.ClockWise
};

    public override PoolObjectController MoveableController {
        set {
            _moveableController = value;
            // Every offset gets the same rotation: the comparison between Up and the heading at
            // this moment. A Same result leaves the table as written.
            DirectionComparisonEnum directionComparison =
                GameDataHelper.CompareDirection(_referenceDirectionForTransforms, _moveableController.CurrentDirection);

            // Rebuilt from scratch on each assignment, so assigning the controller again rotates
            // the original table rather than stacking rotations.
            _comparedWorldCoordinatesTransforms = new List<DirectionEnum>();
            foreach (DirectionEnum worldCoordinateTransform in _worldCoordinatesTransforms)
                _comparedWorldCoordinatesTransforms.Add(ReferenceTransformDirection(worldCoordinateTransform,
                    directionComparison));
        }
    }

    protected override DirectionEnum GetAutoNextDirection(int currentMove) {
        // The turn is relative to the current heading, unlike the offset, which was fixed when the
        // controller was assigned.
        return GameDataHelper.TransformDirection(Moveable.CurrentDirection, _directionTransforms[_currentBoomerangIndex]);
    }

    protected override TileCoordinates GetAutoNextCoordinates(int currentMove, DirectionEnum nextDirection) {
        // The offset ignores nextDirection and is added to the current tile through
        // WorldTransformCoordinates.
        return WorldTransformCoordinates(Moveable.CurrentCoordinates,
            _comparedWorldCoordinatesTransforms[_currentBoomerangIndex]);
    }

    public override void EndMove() {
        _currentBoomerangIndex++;
        // Wrapping at the table length makes the path repeat: after the step at index 12, the next
        // move uses index 0.
        if (_currentBoomerangIndex >= _directionTransforms.Length)
            _currentBoomerangIndex = 0;
        // This check runs before base.EndMove does.
        if (MoveableController.NbCompletedMoves == 4)
            MoveableController.Item.NbMovesPerTurn = 3;

        base.EndMove();
    }

    protected override IEnumerator DoWaitAnimationMoveToForseen(GameView gameView) {
        // Stops any tweens still running on the transform without completing them, so a new move
        // does not fight a leftover one.
        MoveableController.GlobalTransform.DOKill(false);

        gameView.SoundManager.PlayBoomerangSound();

        Vector3 dest = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(MoveableController.Item.Width,
            MoveableController.Item.Height,
            MoveableController.ForseenCoordinates,
            MoveableController.ForseenDirection);
        // The move is started first and awaited last, so it runs alongside the rotation.
        Tween moveTween = MoveableController.GlobalTransform.DOLocalMove(dest, MoveDuration).SetEase(Ease.InOutExpo);

        DirectionComparisonEnum directionComparison =
            GameDataHelper.CompareDirection(MoveableController.ForseenDirection, MoveableController.Item.Direction);
        // A quarter turn uses Rotate90Duration, while a Reverse comparison uses the longer
        // Rotate180Duration.
        if (directionComparison != DirectionComparisonEnum.Same) {
            float duration = Rotate90Duration;
            if (directionComparison == DirectionComparisonEnum.Reverse) duration = Rotate180Duration;
            Tween rotationTween;
            // The target Z angle is absolute: Left 90, Right -90, Down 180, and 0 for any other
            // value, Up included.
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

            // Waits for the rotation first, then for whatever is left of the move.
            yield return rotationTween.WaitForCompletion();
        }

        yield return moveTween.WaitForCompletion();
    }

    public TileCoordinates WorldTransformCoordinates(TileCoordinates previousCoordinates,
        DirectionEnum transformation) {
        // Each direction flag in the value adds its unit offset. A value carrying both Up and
        // Right gives (1, 1), and a value with no direction flags leaves the coordinates
        // unchanged.
        TileCoordinates coordinatesTransform = new TileCoordinates(0, 0);
        if (transformation.HasFlag(DirectionEnum.Up))
            coordinatesTransform += new TileCoordinates(0, 1);
        if (transformation.HasFlag(DirectionEnum.Down))
            coordinatesTransform += new TileCoordinates(0, -1);

        if (transformation.HasFlag(DirectionEnum.Left))
            coordinatesTransform += new TileCoordinates(-1, 0);
        if (transformation.HasFlag(DirectionEnum.Right))
            coordinatesTransform += new TileCoordinates(1, 0);

        return previousCoordinates + coordinatesTransform;
    }

    public DirectionEnum ReferenceTransformDirection(DirectionEnum previousDirection,
        DirectionComparisonEnum comparedTransform) {
        if (comparedTransform == DirectionComparisonEnum.Same)
            return previousDirection;

        // Built by OR-ing in one rotated flag for each flag present, so composite directions
        // rotate as a whole. For example, a value with Up and Left under ClockWise becomes Right
        // plus Up. A None input, or a comparison other than Reverse, ClockWise or
        // CounterClockWise, returns None.
        DirectionEnum transformedDirection = DirectionEnum.None;

        if (previousDirection.HasFlag(DirectionEnum.Up)) {
            if (comparedTransform == DirectionComparisonEnum.Reverse)
                transformedDirection |= DirectionEnum.Down;
            else if (comparedTransform == DirectionComparisonEnum.ClockWise)
                transformedDirection |= DirectionEnum.Right;
            else if (comparedTransform == DirectionComparisonEnum.CounterClockWise)
                transformedDirection |= DirectionEnum.Left;
        }

        if (previousDirection.HasFlag(DirectionEnum.Down)) {
            if (comparedTransform == DirectionComparisonEnum.Reverse)
                transformedDirection |= DirectionEnum.Up;
            else if (comparedTransform == DirectionComparisonEnum.ClockWise)
                transformedDirection |= DirectionEnum.Left;
            else if (comparedTransform == DirectionComparisonEnum.CounterClockWise)
                transformedDirection |= DirectionEnum.Right;
        }

        if (previousDirection.HasFlag(DirectionEnum.Left)) {
            if (comparedTransform == DirectionComparisonEnum.Reverse)
                transformedDirection |= DirectionEnum.Right;
            else if (comparedTransform == DirectionComparisonEnum.ClockWise)
                transformedDirection |= DirectionEnum.Up;
            else if (comparedTransform == DirectionComparisonEnum.CounterClockWise)
                transformedDirection |= DirectionEnum.Down;
        }

        if (previousDirection.HasFlag(DirectionEnum.Right)) {
            if (comparedTransform == DirectionComparisonEnum.Reverse)
                transformedDirection |= DirectionEnum.Left;
            else if (comparedTransform == DirectionComparisonEnum.ClockWise)
                transformedDirection |= DirectionEnum.Down;
            else if (comparedTransform == DirectionComparisonEnum.CounterClockWise)
                transformedDirection |= DirectionEnum.Up;
        }

        return transformedDirection;
    }
}
