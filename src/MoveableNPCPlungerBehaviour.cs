/*
 * Animates a plunger NPC through the phases kept in _plungerState: a dive, a swim and a climb out
 * of the pool. EndMove shapes the dive from the completed-move count: two moves per turn after the
 * third move, obstacle rules reset on the fourth, and one move per turn plus Swimming on the
 * fifth. A swimming turn end advances the sprites and sets WillPlung. DoWaitAnimationMoveToForseen
 * picks its animation from the phase. ForseeForceOnOutOfPool switches to GettingOut, after which
 * the next turn end swaps in the plunger prefab facing back.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

public class MoveableNPCPlungerBehaviour : MoveableNPCBehaviour {

    /// <summary>
    /// GettingOut is set only by ForseeForceOnOutOfPool, and Swimming only by EndMove on the fifth
    /// completed move.
    /// </summary>
    private PlungerStateEnum _plungerState;

    [Header("Plunger Properties")]
    [Range(0.0f, 2.0f)]
    public float GetOutDuration = 0.1f;

    protected override void CheckRulesConsistency() {
        base.CheckRulesConsistency();
    }

    public override NPCController MoveableController {
        set {
            // Unhooking the old controller first means reassigning never leaves a stale or doubled
            // subscription; assigning null just unhooks.
            if (_moveableController != null) {
                _moveableController.OnTurnEndedEvent -= Moveable_OnTurnEnded;
            }

            _moveableController = value;

            if (_moveableController != null) {
                _moveableController.OnTurnEndedEvent += Moveable_OnTurnEnded;
            }
        }
    }

    private void Moveable_OnTurnEnded(object sender, EventArgs e) {
        // Acts only on turn ends where no turns remain to skip.
        if (MoveableController.Item.SkipXTurns == 0) {
            // The Plunger State can switch back to Will Plung on previous turn so we must check this one before we try to UpdatePrefabAtNewCoordinatesAndDirection
            // Otherwise Plunger that have moved back to splash enough will turn to 0 animation
            if (_plungerState == PlungerStateEnum.Swimming) {
                MultipleSpritesController[] multipleSpritesControllers = MoveableController.SpritesTransform.GetComponentsInChildren<MultipleSpritesController>();

                for (int i = 0; i < multipleSpritesControllers.Length; i++) {
                    multipleSpritesControllers[i].GoToNextSprite(MoveDuration);
                }

                _plungerState = PlungerStateEnum.WillPlung;
            }

            if (_plungerState == PlungerStateEnum.GettingOut) {
                // The plunger prefab takes over on the current tile, turned to the reverse of the
                // current direction.
                MoveableController.UpdatePrefabAtNewCoordinatesAndDirection(ScriptableObjectsManager.PrefabLibrary.NPCPlungerPrefab, MoveableController.CurrentCoordinates, GameDataHelper.TransformDirection(MoveableController.CurrentDirection, DirectionComparisonEnum.Reverse));
            }
        }
    }

    protected override void ForseeForceOnOutOfPool(GroundTypeEnum groundType) {
        // The first five moves are the dive; leaving the pool during them aborts with an
        // exception.
        if (MoveableController.NbCompletedMoves < 5) {
            throw new Exception("LEVEL DESIGN RULE VIOLATION : A Plunger must never reach out the border of the pool while plunging (= first 5 moves). Incriminated : " + gameObject.name);
        }

        // Blocks molus on the way out, undoing what the fourth-move case enabled.
        MoveableController.Item.CanReceiveMolus = false;
        _plungerState = PlungerStateEnum.GettingOut;
    }

    public override void EndMove() {
        // The count is read before base.EndMove runs; counts other than 3, 4 and 5 change nothing
        // here.
        switch (MoveableController.NbCompletedMoves) {
            case 3:
                // From here the dive covers two moves per turn.
                MoveableController.UpdateNbMovesPerTurn(2);
                break;
            case 4:
                // Reset default NPC values to allow render after the plunger has got back to swim mode
                // Anyway, it is allowed for a plunger to Crash() at some times
                MoveableController.Item.ThreatLevel = 0;
                // Corners are no longer ignored, and lines, static characters and static floating
                // objects now make the plunger try a new direction.
                _ignoreCorners = false;
                _onLines = PathFindingOnObstacleEnum.AttemptNewDirection;
                _onStaticCharacters = PathFindingOnObstacleEnum.AttemptNewDirection;
                _onStaticFloatingObjects = PathFindingOnObstacleEnum.AttemptNewDirection;
                MoveableController.Item.CanReceiveMolus = true;
                break;
            case 5:
                // The dive ends with one move per turn and the swimming animation.
                MoveableController.UpdateNbMovesPerTurn(1);
                _plungerState = PlungerStateEnum.Swimming;
                break;
        }

        base.EndMove();
    }

    protected override IEnumerator DoWaitAnimationMoveToForseen(GameView gameView) {
        // Kills running tweens on both transforms so a new move never competes with leftovers.
        MoveableController.SpritesTransform.DOKill();
        MoveableController.GlobalTransform.DOKill();

        // dest and moveTween are declared in the WillPlung section but belong to the whole
        // switch's scope, so later sections assign them instead of redeclaring.
        switch (_plungerState) {
            case PlungerStateEnum.WillPlung:
                Vector3 dest = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(MoveableController.Item.Width, MoveableController.Item.Height, MoveableController.ForseenCoordinates, MoveableController.ForseenDirection);
                // The position tween starts now and runs alongside the work below; it is awaited
                // only at the end.
                Tween moveTween = MoveableController.GlobalTransform.DOLocalMove(dest, MoveDuration).SetEase(Ease.InOutExpo);
                {
                    MultipleSpritesController[] multipleSpritesControllers = MoveableController.SpritesTransform.GetComponentsInChildren<MultipleSpritesController>();

                    for (int i = 0; i < multipleSpritesControllers.Length; i++) {
                        multipleSpritesControllers[i].GoToNextSprite(MoveDuration);
                    }

                    // The second completed move is the splash: sound and particles now, a game
                    // zone shake once the move tween has finished.
                    if (MoveableController.NbCompletedMoves == 2) {
                        gameView.SoundManager.PlayPlungerSound();
                        // Resources particles have InWorld::false SimulationSpace even if they are attached to a gameobject (just copying these and removing the root : results is the same)
                        Instantiate(ScriptableObjectsManager.PrefabLibrary.SplashParticleSystem, MoveableController.GlobalTransform, false);
                    }

                    DirectionComparisonEnum directionComparison = GameDataHelper.CompareDirection(MoveableController.ForseenDirection, MoveableController.Item.Direction);

                    // While plunging the forseen direction must equal the current one; any turn
                    // throws.
                    if (directionComparison != DirectionComparisonEnum.Same) {
                        throw new Exception("LEVEL DESIGN RULE VIOLATION : A Plunger must never Attempt New Direction on Obstacles while plunging (= first 5 moves). Incriminated : " + gameObject.name);
                    }

                    // The sorting-order change lands partway through the move, after a settings
                    // fraction of its duration.
                    StartCoroutine(DoApplySortingOrderOffset(MoveDuration * ScriptableObjectsManager.Settings.SortingOrderChangeTimingComparedToDuration));

                    // From the fourth completed move on, the sprite also slides to its rearrange
                    // offset, and that tween is awaited before the position tween.
                    if (MoveableController.NbCompletedMoves > 3) {
                        Vector3 offset = new Vector3(MoveableController.OffsetXRearrange, MoveableController.OffsetYRearrange, 0.0f);
                        Tween offsetTween = MoveableController.SpritesTransform.DOLocalMove(offset, MoveDuration).SetEase(Ease.InOutExpo);

                        yield return offsetTween.WaitForCompletion();
                    }
                }
                yield return moveTween.WaitForCompletion();
                if (MoveableController.NbCompletedMoves == 2) {
                    StartCoroutine(gameView.DoAnimationShakeGameZone());
                }

                break;
            case PlungerStateEnum.GettingOut:
                MultipleSpritesController[] getOutSpritesControllers = MoveableController.SpritesTransform.GetComponentsInChildren<MultipleSpritesController>();

                for (int i = 0; i < getOutSpritesControllers.Length; i++) {
                    getOutSpritesControllers[i].PlaySequence(2, GetOutDuration);
                }

                // The forseen tile lies outside the pool and is never reached; the plunger covers
                // a third and then two thirds of the way toward it.
                Vector3 unreachableDestination = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(MoveableController.Item.Width, MoveableController.Item.Height, MoveableController.ForseenCoordinates, MoveableController.ForseenDirection);
                Vector3 proportionnedDestination = Vector3.Lerp(GameDataHelper.GetPositionFromTiledItem(MoveableController.Item), unreachableDestination, 0.33f);
                
                // First stage: 33% of the way over 35% of GetOutDuration, easing out.
                moveTween = MoveableController.GlobalTransform.DOLocalMove(proportionnedDestination, (0.35f * GetOutDuration)).SetEase(Ease.OutQuad);

                yield return moveTween.WaitForCompletion();
                StartCoroutine(DoApplySortingOrderOffset(GetOutDuration * ScriptableObjectsManager.Settings.SortingOrderChangeTimingComparedToDuration));

                proportionnedDestination = Vector3.Lerp(GameDataHelper.GetPositionFromTiledItem(MoveableController.Item), unreachableDestination, 0.66f);
                // Starts after a 10% delay and lasts 55%, so the three parts add up to
                // GetOutDuration.
                moveTween = MoveableController.GlobalTransform.DOLocalMove(proportionnedDestination, (0.55f * GetOutDuration)).SetDelay(0.10f * GetOutDuration);

                yield return moveTween.WaitForCompletion();
                break;
            case PlungerStateEnum.Swimming:
            default:
                WaterShadesController waterShadesController = this.gameObject.SafeGetComponent<WaterShadesController>();
                if (waterShadesController != null) { // Many Plunger have shades but for e.g at the tutorial one has (or not)
                    StartCoroutine(waterShadesController.DoShadeEffect(MoveableController.ForseenDirection));
                }

                gameView.SoundManager.PlaySwimSound();

                // Scale goes to 1 plus the rearrange offset, e.g. 1.2 for 0.2; this tween starts
                // before any rotation and is awaited last.
                float destinationScale = 1.0f + MoveableController.OffsetScaleRearrange;
                Tween scaleTween = MoveableController.SpritesTransform.DOScale(destinationScale, MoveDuration);
                StartCoroutine(DoApplySortingOrderOffset(MoveDuration * ScriptableObjectsManager.Settings.SortingOrderChangeTimingComparedToDuration));

                {
                    DirectionComparisonEnum directionComparison = GameDataHelper.CompareDirection(MoveableController.ForseenDirection, MoveableController.Item.Direction);

                    // The sprites rotate before the move tween is even created, so a turning
                    // swimmer turns in place first; a reversal takes Rotate180Duration, a quarter
                    // turn Rotate90Duration.
                    if (directionComparison != DirectionComparisonEnum.Same) {
                        float duration = Rotate90Duration;
                        if (directionComparison == DirectionComparisonEnum.Reverse) {
                            duration = Rotate180Duration;
                        }

                        Tween rotationTween;

                        // Absolute z angles: Left 90, Right -90, Down 180, any other direction 0.
                        switch (MoveableController.ForseenDirection) {
                            case DirectionEnum.Left:
                                rotationTween = MoveableController.SpritesTransform.DORotate(new Vector3(0.0f, 0.0f, 90.0f), duration);
                                break;
                            case DirectionEnum.Right:
                                rotationTween = MoveableController.SpritesTransform.DORotate(new Vector3(0.0f, 0.0f, -90.0f), duration);
                                break;
                            case DirectionEnum.Down:
                                rotationTween = MoveableController.SpritesTransform.DORotate(new Vector3(0.0f, 0.0f, 180.0f), duration);
                                break;
                            case DirectionEnum.None:
                            default:
                                rotationTween = MoveableController.SpritesTransform.DORotate(new Vector3(0.0f, 0.0f, 0.0f), duration);
                                break;
                        }

                        yield return rotationTween.WaitForCompletion();
                    }
                }

                dest = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(MoveableController.Item.Width, MoveableController.Item.Height, MoveableController.ForseenCoordinates, MoveableController.ForseenDirection);
                moveTween = MoveableController.GlobalTransform.DOLocalMove(dest, MoveDuration).SetEase(Ease.InOutExpo);

                Vector3 swimOffset = new Vector3(MoveableController.OffsetXRearrange, MoveableController.OffsetYRearrange, 0.0f);
                Tween swimOffsetTween = MoveableController.SpritesTransform.DOLocalMove(swimOffset, MoveDuration).SetEase(Ease.InOutExpo);

                // The three tweens run together, so these waits end once the longest has finished.
                yield return moveTween.WaitForCompletion();
                yield return swimOffsetTween.WaitForCompletion();
                yield return scaleTween.WaitForCompletion();

                break;
        }
    }

    protected override IEnumerator DoWaitAnimationRearrangeOnly() {
        // Only a swimming plunger plays the base rearrange animation; other phases wait a single
        // frame.
        if (_plungerState == PlungerStateEnum.Swimming) {
            yield return base.DoWaitAnimationRearrangeOnly();
        }
        else {
            yield return null;
        }
    }
}
