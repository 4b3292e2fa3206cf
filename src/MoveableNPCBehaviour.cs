/*
 * Animates one NPC turn on the pool grid, based on the outcome the controller has already worked
 * out. DoWaitMove reads the controller's forecast and runs one of four coroutines: a full move to
 * the forseen tile, a bounce back from a frontal crash, a stay put, or a rearrange only. It writes
 * the new coordinates and direction only after a full move, and in every case stores the rearrange
 * offsets on the item afterwards. Each animation first kills running tweens on both transforms.
 * Each also starts DoApplySortingOrderOffset partway through, so the sprite sorting order changes
 * mid-animation. The consistency checks throw when the behaviour's settings conflict with the pool
 * ground rules.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class MoveableNPCBehaviour : AbstractMoveableAIBaseBehaviour
{
    /// <summary>
    /// Backing field shared with subclasses. The Moveable override returns it directly, and a
    /// subclass may override only the property setter while still writing this field.
    /// </summary>
    protected NPCController _moveableController;
    public virtual NPCController MoveableController
    {
        protected get
        { 
            return this._moveableController;
        }
        set
        {
            this._moveableController = value;
        }
    }

    public override void OnDestroy()
    { 
        base.OnDestroy();
        // Goes through the property rather than the field, so an overriding setter runs here too;
        // the bomber boy uses this to unsubscribe its turn event.
        this.MoveableController = null;
    }

    #region consistency
    protected override void CheckRulesConsistency()
    { 
        // Runs before the base check, so a missing controller fails here first with this
        // behaviour's name in the message.
        if (this.MoveableController == null)
        {
            throw new System.Exception("A MoveableNPCBehaviour has a MoveableController null. Incriminated : " + this.name);
        } 

        if (this.IsPoolAware && !this.IgnoreGroundType)
        {
            // A pool-aware behaviour that reads ground type can only look at one tile. For
            // example, a 2x1 item throws here, while a 1x1 item passes.
            if (_moveableController.Item.Width > 1 || _moveableController.Item.Height > 1)
            {
                throw new System.Exception("RULE CONSISTENCY VIOLATION : A MoveableBehaviour that do not IgnoreGroundType cannot have a size different from 1x1, otherwise we don't know which ground tile should be considered. Incriminated : " + gameObject.name);
            }  
        } 
         
        base.CheckRulesConsistency();
    } 
    #endregion

    public override IMoveable Moveable
    { 
        get
        {
            return this._moveableController;
        }
    }

    protected IEnumerator DoApplySortingOrderOffset(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The sorting order changes in two steps: first the previously applied offset is removed,
        // then the new one is added. For example, with a stored offset of 3 and
        // SortingOrderRearrange of 5, this adds -3 and then +5, a net change of +2, and stores 5
        // so the next call can undo it. Only the swimmer sorting layer is touched.
        GameDataHelper.AddSpriteSortingOrderForLayer(this.MoveableController.SpritesTransform.gameObject, -this.MoveableController.Item.VisualSortingOrderOffset, ScriptableObjectsManager.Settings.SwimmerSortingLayer);
        GameDataHelper.AddSpriteSortingOrderForLayer(this.MoveableController.SpritesTransform.gameObject, this.MoveableController.SortingOrderRearrange, ScriptableObjectsManager.Settings.SwimmerSortingLayer);
        this.MoveableController.Item.VisualSortingOrderOffset = this.MoveableController.SortingOrderRearrange;
    }

    public override IEnumerator DoWaitMove(GameView gameView)
    {
        // Only a move to the forseen tile without a bounce back changes the item's coordinates and
        // direction. The bounce back, stay put and rearrange paths leave the grid state as it was.
        if (this.MoveableController.WillCompleteMove)
        {
            if (this.MoveableController.ForseenCoordinates != null)
            {
                if (this.MoveableController.ForseenBounceBackFromFrontalCrash == BounceBackTypeEnum.None)
                {
                    yield return StartCoroutine(DoWaitAnimationMoveToForseen(gameView));
                    // Assigned only after the animation finishes, because
                    // DoWaitAnimationMoveToForseen compares ForseenDirection with the item's old
                    // Direction to decide whether to rotate.
                    this.MoveableController.Item.Coordinates = this.MoveableController.ForseenCoordinates;
                    this.MoveableController.Item.Direction = this.MoveableController.ForseenDirection;
                }
                else
                {
                    yield return StartCoroutine(DoWaitAnimationBounceBack(gameView));
                }
            }
            else
            {
                yield return StartCoroutine(DoWaitAnimationStayPut(gameView));
            }
        }
        else
        {
            yield return StartCoroutine(DoWaitAnimationRearrangeOnly());
        }
        
        // Stored after whichever animation ran, so the item's visual offsets match the rearrange
        // values even if a subclass animation ignores them.
        this.MoveableController.Item.VisualPositionOffset = new Vector3(this.MoveableController.OffsetXRearrange, this.MoveableController.OffsetYRearrange);
        this.MoveableController.Item.VisualScaleOffset = new Vector3(this.MoveableController.OffsetScaleRearrange, this.MoveableController.OffsetScaleRearrange);
    }

    protected virtual IEnumerator DoWaitAnimationStayPut(GameView gameView)
    {
        // Stops tweens still running from an earlier turn so they do not fight the new ones over
        // the same transform.
        this.MoveableController.SpritesTransform.DOKill();
        this.MoveableController.GlobalTransform.DOKill();
        MultipleSpritesController[] multipleSpritesControllers = this.MoveableController.SpritesTransform.GetComponentsInChildren<MultipleSpritesController>();
        for (int i = 0; i < multipleSpritesControllers.Length; i++)
        {
            multipleSpritesControllers[i].GoToNextSprite(this.StayPutDuration);
        }

        Vector3 destinationScale = this.MoveableController.SpritesTransform.localScale * this.StayPutBumpScale;
        // A yoyo loop of 2 grows the sprite and then returns it, for a total of StayPutDuration.
        // For example, with a duration of 0.4 and a bump of 1.2, scale goes 1 to 1.2 in 0.2
        // seconds and back in 0.2 seconds.
        Tween scaleTween = this.MoveableController.SpritesTransform.DOScale(destinationScale, this.StayPutDuration / 2f).SetLoops(2, LoopType.Yoyo);
        
        // Started without waiting; the delay is a fraction of the animation length taken from
        // settings.
        StartCoroutine(DoApplySortingOrderOffset(this.StayPutDuration * ScriptableObjectsManager.Settings.SortingOrderChangeTimingComparedToDuration));

        yield return scaleTween.WaitForCompletion();
    }

    /// <summary>
    /// The scale, move and offset tweens start together. A rotation, when needed, is awaited while
    /// they are already running, so it overlaps the move.
    /// </summary>
    protected virtual IEnumerator DoWaitAnimationMoveToForseen(GameView gameView)
    {
        this.MoveableController.SpritesTransform.DOKill();
        this.MoveableController.GlobalTransform.DOKill();

        WaterShadesController waterShadesController = this.gameObject.SafeGetComponent<WaterShadesController>(true);
        if (waterShadesController != null)
        { 
            StartCoroutine(waterShadesController.DoShadeEffect(this.MoveableController.ForseenDirection, 2f));
        }

        MultipleSpritesController[] multipleSpritesControllers = this.MoveableController.SpritesTransform.GetComponentsInChildren<MultipleSpritesController>();
        for (int i = 0; i < multipleSpritesControllers.Length; i++)
        {
            multipleSpritesControllers[i].GoToNextSprite(this.MoveDuration);
        }
        gameView.SoundManager.PlaySwimSound();

        // Uniform target scale. For example, an OffsetScaleRearrange of 0.1 gives 1.1.
        float destinationScale = 1f + this.MoveableController.OffsetScaleRearrange; 
        Tween scaleTween = this.MoveableController.SpritesTransform.DOScale(destinationScale, this.MoveDuration);
        Vector3 dest = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(this.MoveableController.Item.Width, this.MoveableController.Item.Height, this.MoveableController.ForseenCoordinates, this.MoveableController.ForseenDirection);
        Tween moveTween = this.MoveableController.GlobalTransform.DOLocalMove(dest, this.MoveDuration).SetEase(Ease.InOutExpo);
        
        Vector3 offset = new Vector3(this.MoveableController.OffsetXRearrange, this.MoveableController.OffsetYRearrange, 0f);
        Tween offsetTween = this.MoveableController.SpritesTransform.DOLocalMove(offset, this.MoveDuration).SetEase(Ease.InOutExpo);

        DirectionComparisonEnum directionComparison = GameDataHelper.CompareDirection(this.MoveableController.ForseenDirection, this.MoveableController.Item.Direction);

        if (directionComparison != DirectionComparisonEnum.Same)
        { 
            // A quarter turn uses Rotate90Duration; only a reversal uses the longer
            // Rotate180Duration.
            float duration = this.Rotate90Duration;
            if (directionComparison == DirectionComparisonEnum.Reverse)
            {
                duration = this.Rotate180Duration;
            }
            Tween rotationTween;
            // Rotates to an absolute z angle per direction, not by a delta: Left is 90, Right is
            // -90, Down is 180, and Up or None is 0.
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
          
        // When a rotation was awaited, this delay is counted from the end of the rotation rather
        // than from the start of the move.
        StartCoroutine(DoApplySortingOrderOffset(this.MoveDuration * ScriptableObjectsManager.Settings.SortingOrderChangeTimingComparedToDuration));
          
        // The three tweens run concurrently, so waiting on them in turn lasts as long as the
        // longest one.
        yield return moveTween.WaitForCompletion();
        yield return offsetTween.WaitForCompletion();
        yield return scaleTween.WaitForCompletion();
    }
        
    /// <summary>
    /// Never changes coordinates. The NPC travels a quarter of the way toward the forseen tile,
    /// squashes, returns, and then leaves a particle effect at its starting point. Only the return
    /// tween is awaited.
    /// </summary>
    protected virtual IEnumerator DoWaitAnimationBounceBack(GameView gameView)
    {
        this.MoveableController.SpritesTransform.DOKill();
        this.MoveableController.GlobalTransform.DOKill();

        // World position captured before any tween moves the object; the particles are placed here
        // later.
        Vector3 startPos = this.transform.position;
        // The moves are local, as the tile positions are.
        Vector3 startLocalPos = this.MoveableController.GlobalTransform.localPosition;
         
        float moveDuration = ScriptableObjectsManager.Settings.AnimationBounceBackMoveDuration;
        Vector3 destPos = GameDataHelper.GetTiledItemPositionAtCoordAndDirection(this.MoveableController.Item.Width, this.MoveableController.Item.Height, this.MoveableController.ForseenCoordinates, this.MoveableController.ForseenDirection);
        // For example, from a start of (0,0) toward (4,0), the middle point is (1,0).
        Vector3 middlePos = startLocalPos + (destPos - startLocalPos) * 0.25f;
        Tween moveTween = this.MoveableController.GlobalTransform.DOLocalMove(middlePos, moveDuration).SetEase(Ease.InOutExpo);
         
        float bumpDuration = ScriptableObjectsManager.Settings.AnimationBounceBackScaleDuration;
        Vector3 scale = this.MoveableController.SpritesTransform.localScale;
        scale = new Vector3(scale.x * 1.5f, scale.y * 0.5f, scale.z);
        // The squash (x times 1.5, y times 0.5) begins halfway through the forward move and yoyos
        // back over bumpDuration.
        this.MoveableController.SpritesTransform.DOScale(scale, bumpDuration / 2f).SetLoops(2, LoopType.Yoyo).SetDelay(moveDuration / 2f);
         
        gameView.SoundManager.PlayNPCHitSound(2.5f);
        // Starts after the forward move and the squash have both had time to finish. The last
        // SetEase call is the one in effect, so the return uses OutExpo.
        Tween moveBackTween = this.MoveableController.GlobalTransform.DOLocalMove(startLocalPos, moveDuration).SetEase(Ease.InOutExpo).SetDelay(moveDuration + bumpDuration).SetEase(Ease.OutExpo);
        yield return moveBackTween.WaitForCompletion();

        // Unlike the other animations, the sorting change here is scheduled only after the NPC has
        // come back.
        StartCoroutine(DoApplySortingOrderOffset(moveDuration * ScriptableObjectsManager.Settings.SortingOrderChangeTimingComparedToDuration));

        GameObject particles = Instantiate(ScriptableObjectsManager.PrefabLibrary.DrownParticleSystem);
        particles.transform.SetParent(gameView.PoolLayer.transform, false);
        particles.transform.rotation = Quaternion.Euler(0f, 0, Random.Range(0, 360));
        particles.transform.position = startPos;
        ParticleSystem particlesPS = particles.GetComponent<ParticleSystem>();
        // Emission is reduced to 60% of the prefab's rate.
        particlesPS.SetEmissionRateOverTime(particlesPS.GetEmissionRateOverTime() * 0.6f);
        // Gives a shrink phase of 1 to 2 seconds, so each crash looks slightly different.
        float particlesDuration = 1f + Random.Range(0, 1f);

        Vector3 endScale = particles.transform.localScale;
        particles.transform.localScale = Vector3.zero;
        float scaleInDuration = 0.8f;
        // The particles start invisible and grow back to their prefab scale during the last 0.2
        // seconds of a 0.8 second lead-in.
        particles.transform.DOScale(endScale, 0.2f).SetDelay(scaleInDuration - 0.2f); 
        // Starting right after the lead-in, the particles shrink to zero over particlesDuration
        // plus 0.8 seconds.
        particles.transform.DOScale(0f, particlesDuration + scaleInDuration).SetDelay(scaleInDuration).SetEase(Ease.InCirc); 
    } 
    
    /// <summary>
    /// Used when the move will not complete. It tweens the NPC back to the tile it already holds,
    /// with the current rearrange offsets and scale.
    /// </summary>
    protected virtual IEnumerator DoWaitAnimationRearrangeOnly()
    {
        this.MoveableController.SpritesTransform.DOKill();
        this.MoveableController.GlobalTransform.DOKill();

        float destinationScale = 1f + this.MoveableController.OffsetScaleRearrange;
        Tween scaleTween = this.MoveableController.SpritesTransform.DOScale(destinationScale, this.MoveDuration);
        // Built from the item's current coordinates, since nothing on this path changes them.
        Vector3 dest = GameDataHelper.GetPositionFromTiledItem(this.MoveableController.Item);
        Tween moveTween = this.MoveableController.GlobalTransform.DOLocalMove(dest, this.MoveDuration).SetEase(Ease.InOutExpo);
        Vector3 offset = new Vector3(this.MoveableController.OffsetXRearrange, this.MoveableController.OffsetYRearrange, 0f);
        Tween offsetTween = this.MoveableController.SpritesTransform.DOLocalMove(offset, this.MoveDuration).SetEase(Ease.InOutExpo);

        StartCoroutine(DoApplySortingOrderOffset(this.MoveDuration * ScriptableObjectsManager.Settings.SortingOrderChangeTimingComparedToDuration));

        yield return moveTween.WaitForCompletion();
        yield return offsetTween.WaitForCompletion();
        yield return scaleTween.WaitForCompletion();
    } 

    #region consistency
    protected override void ForseeStopByOutOfPool(GroundTypeEnum groundType)
    { 
        // The base version only throws. A pool-aware behaviour configured to Stop must override
        // this method. With IgnoreGroundType set, only the out-of-pool setting is checked;
        // otherwise the three ground type settings are checked.
        if (this.IsPoolAware)
        {
            if (IgnoreGroundType && _onOutOfPool == PathFindingOnObstacleEnum.Stop
                || !IgnoreGroundType && (_onRaisedGround == PathFindingOnObstacleEnum.Stop || _onWildWaterGround == PathFindingOnObstacleEnum.Stop || _onWaterFloorGround == PathFindingOnObstacleEnum.Stop)
               )
            {
                throw new System.Exception("RULE CONSISTENCY VIOLATION : A MoveableBEhaviour that choose to Stop on Ground must override ForseeStopByOutOfPool method. Incriminated :" + this.gameObject.name);
            }
        } 
    }

    protected override void ForseeForceOnOutOfPool(GroundTypeEnum groundType)
    { 
        // Mirrors the Stop check above, but for Force settings, so a behaviour that forces onto
        // such ground must supply its own override.
        if (this.IsPoolAware)
        {
            if (IgnoreGroundType && _onOutOfPool == PathFindingOnObstacleEnum.Force
                || !IgnoreGroundType && (_onRaisedGround == PathFindingOnObstacleEnum.Force || _onWildWaterGround == PathFindingOnObstacleEnum.Force || _onWaterFloorGround == PathFindingOnObstacleEnum.Force)
               )
            {
                throw new System.Exception("RULE CONSISTENCY VIOLATION : A MoveableBEhaviour that choose to Force on Ground must override ForseeForceOnOutOfPool method. Incriminated :" + this.gameObject.name);
            }
        } 
    }
    #endregion
}
