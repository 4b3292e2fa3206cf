/*
 * Runs a bomber boy NPC through a fixed cycle of states held in _bomberBoyState. EndMove sets
 * WillBomb after the first completed move. After the second it sets WillSwimBack, drops to one
 * move per turn and emits three waves, and the auto direction reverses at that point. At the end
 * of a turn with no skipped turns, the handler turns WillSwimBack into WillJump, or swaps the
 * object for a fresh bomber boy prefab if the state is GettingOut; forced exits from the pool set
 * that state. DoWaitAnimationMoveToForseen reads the state to choose the animation for each move.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;

public class MoveableNPCBomberBoyBehaviour : MoveableNPCBehaviour
{
    /// <summary>
    /// Read by DoWaitAnimationMoveToForseen. Any value without its own case there plays the default
    /// swim animation.
    /// </summary>
    private NPCBomberBoyStateEnum _bomberBoyState;

    [Header("Bomber Boy Properties")]
    [Range(0, 2f)]
    public float GetOutDuration = 0.1f;

    public override NPCController MoveableController
    {
        set
        {
            // Moves the turn-ended subscription from the old controller to the new one, so only
            // one handler is ever attached. Setting null, as OnDestroy does, just detaches it.
            if (_moveableController != null)
            {
                _moveableController.OnTurnEndedEvent -= Moveable_OnTurnEnded;
            }

            _moveableController = value;

            if (_moveableController != null)
            {
                _moveableController.OnTurnEndedEvent += Moveable_OnTurnEnded;
            }
        }
    }

    private void Moveable_OnTurnEnded(object sender, EventArgs e)
    {
        // Does nothing on a turn the item skips.
        if (this.MoveableController.Item.SkipXTurns == 0)
        {
            if (this._bomberBoyState == NPCBomberBoyStateEnum.WillSwimBack)
            {
                //let's reverse the prefab back to initial state
                MultipleSpritesController[] multipleSpritesControllers = this.MoveableController.SpritesTransform.GetComponentsInChildren<MultipleSpritesController>();
                for (int i = 0; i < multipleSpritesControllers.Length; i++)
                {
                    multipleSpritesControllers[i].GoToNextSprite(this.MoveDuration);
                }

                // Advancing the sprites brings the prefab back to its first look. The next move
                // then plays the WillJump animation.
                this._bomberBoyState = NPCBomberBoyStateEnum.WillJump;
            }

            // Cannot match on the same call as the block above, since that block leaves the state
            // at WillJump.
            if (this._bomberBoyState == NPCBomberBoyStateEnum.GettingOut)
            {
                //The reverse goes all the way back to a bomberboy
                this.MoveableController.UpdatePrefabAtNewCoordinatesAndDirection(ScriptableObjectsManager.PrefabLibrary.NPCBomberBoyPrefab, this.MoveableController.CurrentCoordinates, GameDataHelper.TransformDirection(this.MoveableController.CurrentDirection, DirectionComparisonEnum.Reverse));
            }
        }
    }  
     
    protected override void CheckRulesConsistency()
    { 
        // Base rules run first; this adds the settings the state cycle depends on.
        base.CheckRulesConsistency();  

        //Others rules concerning MoveableController are in MoveableController.
        //We do not check what is verified there
        //Those are more special cases
        if (!this.IsPoolAware || this.NbMovesPerTurnByDefault != 2)
        {
            throw new System.Exception("EDITOR RULE VIOLATION: Do not change defaut MoveableNPCBomberBoyBehaviour values");
        }
    }

    //Execute wave emission at the end of second move
    public override void EndMove() 
    { 
        // Counts other than 1 and 2 leave the state unchanged. The state is set before
        // base.EndMove runs.
        switch (this.MoveableController.NbCompletedMoves)
        { 
            case 1:
                this._bomberBoyState = NPCBomberBoyStateEnum.WillBomb;
                break;
            case 2:
                // After bombing, later turns have a single move.
                this.MoveableController.UpdateNbMovesPerTurn(1);
                this._bomberBoyState = NPCBomberBoyStateEnum.WillSwimBack;
                EmitWaves();
                break;
        }

        base.EndMove();
    }

    private void EmitWaves()
    {
        // Three 1x1 waves start on the current tile: one forward, one clockwise and one
        // counter-clockwise. None travels backward.
        TiledItem wave = new TiledItem(new Entity(ScriptableObjectsManager.PrefabLibrary.MomoBomberBoyWavePrefab, EntityTypeEnum.Object), null, this.MoveableController.CurrentCoordinates, 1, 1, this.MoveableController.CurrentDirection, false);
        this.MoveableController.EmitPoolObject(new PoolObject(wave));
        wave = new TiledItem(new Entity(ScriptableObjectsManager.PrefabLibrary.MomoBomberBoyWavePrefab, EntityTypeEnum.Object), null, this.MoveableController.CurrentCoordinates, 1, 1, GameDataHelper.TransformDirection(this.MoveableController.CurrentDirection, DirectionComparisonEnum.ClockWise), false);
        this.MoveableController.EmitPoolObject(new PoolObject(wave));
        wave = new TiledItem(new Entity(ScriptableObjectsManager.PrefabLibrary.MomoBomberBoyWavePrefab, EntityTypeEnum.Object), null, this.MoveableController.CurrentCoordinates, 1, 1, GameDataHelper.TransformDirection(this.MoveableController.CurrentDirection, DirectionComparisonEnum.CounterClockWise), false);
        this.MoveableController.EmitPoolObject(new PoolObject(wave));
    }

    //The bomber boy changes direction for the first time at his second move
    protected override DirectionEnum GetAutoNextDirection(int currentMove)
    { 
        // The reversal happens when two moves are completed; every other move uses the base
        // choice.
        if (this.MoveableController.NbCompletedMoves == 2)
        { 
            return GameDataHelper.TransformDirection(this.Moveable.CurrentDirection, DirectionComparisonEnum.Reverse);
        } 
        
        return base.GetAutoNextDirection(currentMove);
    }

    //Force on out of pool : the bomber boy gets out
    protected override void ForseeForceOnOutOfPool(GroundTypeEnum groundType)
    { 
        // Exiting the pool during the first two moves throws. This override does not call the base
        // version, so the base Force check never applies to the bomber boy.
        if (this.MoveableController.NbCompletedMoves < 2)
        {
            throw new System.Exception("LEVEL DESIGN RULE VIOLATION : A Bomber Boy must never reach out the border of the pool while bombing (= first 2 moves). Incriminated : " + this.gameObject.name);
        }

        // Only recorded here; the animation and the prefab swap happen later in this turn and at
        // turn end.
        this._bomberBoyState = NPCBomberBoyStateEnum.GettingOut;
    }

    //Adapt visuals according to bomber boy state
    protected override IEnumerator DoWaitAnimationMoveToForseen(GameView gameView)
    {
        this.MoveableController.SpritesTransform.DOKill();
        this.MoveableController.GlobalTransform.DOKill();

        switch (this._bomberBoyState)
        { 
            //Bomber boy prepare the bombing : we execute a jump animation with a debout sprite
            case NPCBomberBoyStateEnum.WillJump:
                // The jump moves the NPC without scale, rotation or offset tweens, and plays
                // sprite sequence 2.
                Vector3 dest = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(this.MoveableController.Item.Width, this.MoveableController.Item.Height, this.MoveableController.ForseenCoordinates, this.MoveableController.ForseenDirection);
                Tween moveTween = this.MoveableController.GlobalTransform.DOLocalMove(dest, this.MoveDuration).SetEase(Ease.InOutExpo);
                MultipleSpritesController[] multipleSpritesControllers = this.MoveableController.SpritesTransform.GetComponentsInChildren<MultipleSpritesController>();
                for (int i = 0; i < multipleSpritesControllers.Length; i++)
                {
                    multipleSpritesControllers[i].PlaySequence(2, this.MoveDuration);
                }

                StartCoroutine(DoApplySortingOrderOffset(this.MoveDuration * ScriptableObjectsManager.Settings.SortingOrderChangeTimingComparedToDuration));
                yield return moveTween.WaitForCompletion();
                break;
            //Bomber boy is bombing the ground : we execute a bomb the ground animation
            case NPCBomberBoyStateEnum.WillBomb:
                Vector3 bombDest = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(this.MoveableController.Item.Width, this.MoveableController.Item.Height, this.MoveableController.ForseenCoordinates, this.MoveableController.ForseenDirection);
                Tween bombMoveTween = this.MoveableController.GlobalTransform.DOLocalMove(bombDest, this.MoveDuration).SetEase(Ease.InOutExpo);
                MultipleSpritesController[] bombSpritesControllers = this.MoveableController.SpritesTransform.GetComponentsInChildren<MultipleSpritesController>();
                for (int i = 0; i < bombSpritesControllers.Length; i++)
                {
                    bombSpritesControllers[i].GoToNextSprite(this.MoveDuration);
                }
                gameView.SoundManager.PlayBomberboySound();
                // The splash is parented to GlobalTransform, so it follows the bomber boy.
                Instantiate(ScriptableObjectsManager.PrefabLibrary.SplashParticleSystem, this.MoveableController.GlobalTransform, false);
                StartCoroutine(DoApplySortingOrderOffset(this.MoveDuration * ScriptableObjectsManager.Settings.SortingOrderChangeTimingComparedToDuration));
                yield return bombMoveTween.WaitForCompletion();
                // The zone shake starts only after the landing move, and it is not awaited.
                StartCoroutine(gameView.DoAnimationShakeGameZone());
                break;
            //Bomber boy is getting out : we execute a deflate animation
            case NPCBomberBoyStateEnum.GettingOut:
                // The NPC never reaches the forseen tile. DoWaitMove still assigns those
                // coordinates to the item after this returns.
                MultipleSpritesController[] getOutSpritesControllers = this.MoveableController.SpritesTransform.GetComponentsInChildren<MultipleSpritesController>();
                for (int i = 0; i < getOutSpritesControllers.Length; i++)
                {
                    getOutSpritesControllers[i].PlaySequence(2, this.GetOutDuration);
                }

                Vector3 unreachableDestination = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(this.MoveableController.Item.Width, this.MoveableController.Item.Height, this.MoveableController.ForseenCoordinates, this.MoveableController.ForseenDirection);
                Vector3 getOutDest = Vector3.Lerp(GameDataHelper.GetPositionFromTiledItem(this.MoveableController.Item), unreachableDestination, 0.33f);
                // Moves a third of the way out. For example, with GetOutDuration 0.1 this takes
                // 0.02 seconds; the next step waits 0.04 seconds and then reaches 80% of the way
                // in another 0.04 seconds.
                moveTween = this.MoveableController.GlobalTransform.DOLocalMove(getOutDest, 0.2f * this.GetOutDuration).SetEase(Ease.OutQuad);

                yield return moveTween.WaitForCompletion(); 
                StartCoroutine(DoApplySortingOrderOffset(this.GetOutDuration * ScriptableObjectsManager.Settings.SortingOrderChangeTimingComparedToDuration));
                getOutDest = Vector3.Lerp(GameDataHelper.GetPositionFromTiledItem(this.MoveableController.Item), unreachableDestination, 0.8f);
                moveTween = this.MoveableController.GlobalTransform.DOLocalMove(getOutDest, 0.4f * this.GetOutDuration).SetDelay(0.4f * this.GetOutDuration);
                yield return moveTween.WaitForCompletion(); 
                break;
            default:
                // Unlike the base swim, no sprite offset tween runs, and the move starts only
                // after any rotation has finished.
                WaterShadesController waterShadesController = this.gameObject.SafeGetComponent<WaterShadesController>(true);
                if (waterShadesController != null)
                {
                    StartCoroutine(waterShadesController.DoShadeEffect(this.MoveableController.ForseenDirection, 2f));
                }

                MultipleSpritesController[] swimSpritesControllers = this.MoveableController.SpritesTransform.GetComponentsInChildren<MultipleSpritesController>();
                for (int i = 0; i < swimSpritesControllers.Length; i++)
                {
                    swimSpritesControllers[i].GoToNextSprite(this.MoveDuration);
                }
                gameView.SoundManager.PlaySwimSound();

                float destinationScale = 1f + this.MoveableController.OffsetScaleRearrange;
                Tween scaleTween = this.MoveableController.SpritesTransform.DOScale(destinationScale, this.MoveDuration);

                // Scheduled before the rotation wait, so the delay counts from the start of the
                // animation.
                StartCoroutine(DoApplySortingOrderOffset(this.MoveDuration * ScriptableObjectsManager.Settings.SortingOrderChangeTimingComparedToDuration));

                DirectionComparisonEnum directionComparison = GameDataHelper.CompareDirection(this.MoveableController.ForseenDirection, this.MoveableController.Item.Direction);

                if (directionComparison != DirectionComparisonEnum.Same)
                {
                    float duration = this.Rotate90Duration;
                    if (directionComparison == DirectionComparisonEnum.Reverse)
                    {
                        duration = this.Rotate180Duration;
                    }
                    Tween rotationTween;
                    switch (this.MoveableController.ForseenDirection)
                    {
                        case DirectionEnum.Left:
                            rotationTween = this.MoveableController.SpritesTransform.DORotate(new Vector3(0f, 0f, 90f), duration);
                            break;
                        case DirectionEnum.Right:
                            rotationTween = this.MoveableController.SpritesTransform.DORotate(new Vector3(0f, 0f, -90f), duration);
                            break;
                        case DirectionEnum.Down:
                            rotationTween = this.MoveableController.SpritesTransform.DORotate(new Vector3(0f, 0f, 180f), duration);
                            break;
                        case DirectionEnum.Up:
                        case DirectionEnum.None:
                        default:
                            rotationTween = this.MoveableController.SpritesTransform.DORotate(new Vector3(0f, 0f, 0f), duration);
                            break;
                    }
                    yield return rotationTween.WaitForCompletion();
                }

                Vector3 swimDest = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(this.MoveableController.Item.Width, this.MoveableController.Item.Height, this.MoveableController.ForseenCoordinates, this.MoveableController.ForseenDirection);
                // Starts after the rotation, so a turning move lasts the rotation time plus
                // MoveDuration.
                moveTween = this.MoveableController.GlobalTransform.DOLocalMove(swimDest, this.MoveDuration).SetEase(Ease.InOutExpo);
                   
                yield return moveTween.WaitForCompletion();
                yield return scaleTween.WaitForCompletion();
                break;
        } 
    } 

    //Bomber boy prevents default rearrange animation
    protected override IEnumerator DoWaitAnimationRearrangeOnly()
    {
        // Skips the rearrange tweens entirely. DoWaitMove still writes the rearrange offsets to
        // the item afterwards.
        yield return null;
    }
}
