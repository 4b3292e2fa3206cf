/*
 * Holds the setup of one item the hero can throw or use, checks that setup in Start, works out
 * which tiles the hero can reach with it, and runs the throw. DoWaitThrowAndApplyMolusOnTargets
 * first runs the throw animation from the hero's tile to the target tile, then calls
 * DoWaitApplyMolusOnTargets. That second coroutine hands the item to every target at once and
 * waits until all are done. PoolObjectController must be assigned from outside before the sprite,
 * coordinates, direction or animation are used, because they all read it. Subclasses override
 * DoWaitAnimationThrow to get their own visuals and sounds.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class MolusBaseBehaviour : MonoBehaviour {

    [Header("Molus Base Properties")]
    public MolusActivationTriggerEnum ActivationTrigger;
    public HeroSpecificMolusActivationModeEnum HeroSpecificActivationMode;

    [Header("Throw On Targets Properties")]
    public TargettableAreaShapeEnum TargettableAreaShape;
    /// <summary>
    /// When set, GetTargetableArea removes every tile behind the facing direction and keeps the
    /// hero's own row or column.
    /// </summary>
    public bool Target180DegreesOnly;
    /// <summary>
    /// Reach in tiles for every area shape. CheckRulesConsistency requires it to be at least 1 with
    /// ThrowOnTargets and exactly 0 with every other mode.
    /// </summary>
    public ushort Radius;

    [Header("Manual Activation Properties")]
    public ushort NumberOfActivation = 1;

    protected PoolObjectController _poolObjectController;
    protected AbstractMolusEffectBaseBehaviour _molusEffectBehaviour;

    #region // - - - PUBLIC READONLY - - - //
    public Sprite MolusSprite { get { return _poolObjectController.MolusSprite; } }

    public TileCoordinates MolusCoordinates { get { return _poolObjectController.Item.Coordinates; } }

    public DirectionEnum MolusDirection { get { return _poolObjectController.Item.Direction; } }

    /// <summary>
    /// Outside code assigns the controller through the public setter, but only this class and its
    /// subclasses can read it back.
    /// </summary>
    public PoolObjectController PoolObjectController
    {
        protected get { return _poolObjectController; }
        set { _poolObjectController = value; }
    }

    public AbstractMolusEffectBaseBehaviour MolusEffectBehaviour { get { return _molusEffectBehaviour; } }
    #endregion

    void Awake()
    {
        // The effect component on the same object is looked up once here. MolusEffectBehaviour
        // then returns this cached reference, which the effects' Setup reads to copy their
        // settings.
        _molusEffectBehaviour = gameObject.SafeGetComponent<AbstractMolusEffectBaseBehaviour>();
    }

    protected virtual void OnDestroy()
    {
        // Drops both references so the destroyed object no longer holds the controller or the
        // effect.
        _poolObjectController = null;
        _molusEffectBehaviour = null;
    }

    void Start()
    {
        // Validation runs in Start, so a wrong setup throws on the object's first frame rather
        // than at its first throw.
        CheckRulesConsistency();
    }

    /// <summary>
    /// Checks if the current rules of the Molus are not violated (if so, throw an exception)
    /// </summary>
    protected virtual void CheckRulesConsistency()
    {
        // An item triggered by meeting any character cannot also carry a hero-specific mode.
        if (ActivationTrigger == MolusActivationTriggerEnum.OnEncounterAnyCharacter && HeroSpecificActivationMode != HeroSpecificMolusActivationModeEnum.None)
        {
            throw new System.Exception("RULE CONSISTENCY VIOLATION : A molus having its ActivationTrigger set to OnEncounterAnyCharacter cannot have a " +
                "HeroSpecificMolusActivationMode (must be set to None). Incriminated : " + gameObject.name);
        }

        // Example: NumberOfActivation 0 fails this check. NumberOfActivation 3 with
        // OnEncounterAnyCharacter passes here but fails the next one.
        if(NumberOfActivation < 1)
        {
            throw new System.Exception("RULE CONSISTENCY VIOLATION : The Number of Activation of a Molus cannot be less than 1. Incriminated : " + gameObject.name);
        }

        if(NumberOfActivation > 1 && ActivationTrigger != MolusActivationTriggerEnum.ByPlayerManualActivation)
        {
            throw new System.Exception("RULE CONSISTENCY VIOLATION : The Number of Activation of a Molus cannot be superior to 1 if its ActivationTrigger is not set to ByPlayerManualActivation. Incriminated : " + gameObject.name);
        }

        // Radius and ThrowOnTargets go together. Radius 0 is rejected only for ThrowOnTargets, and
        // any non-zero Radius is rejected for every other mode; for example, Radius 2 with None
        // throws.
        if (Radius == 0)
        {
            if (HeroSpecificActivationMode == HeroSpecificMolusActivationModeEnum.ThrowOnTargets)
            {
                throw new System.Exception("RULE CONSISTENCY VIOLATION : The Radius of a Throwable Molus cannot be less than 1. Incriminated : " + gameObject.name);
            }
        }
        else
        {
            if (HeroSpecificActivationMode != HeroSpecificMolusActivationModeEnum.ThrowOnTargets)
            {
                throw new System.Exception("RULE CONSISTENCY VIOLATION : The Radius of a Molus must be left to 0 if its ActivationMode is not set to ThrowOnTargets. Incriminated : " + gameObject.name);
            }
        }
    }

    

    /// <summary>
    /// Coroutine to call to start Applying Molus's Effect on the targets
    /// </summary>
    /// <param name="targets">the NPCs receiving the molus</param>
    /// <param name="targetsAreMoving">whether the targets are currently moving</param>
    /// <param name="gameView"></param>
    /// <returns>Yields when every target has received the Molus</returns>
    public IEnumerator DoWaitApplyMolusOnTargets(List<NPCController> targets, bool targetsAreMoving, GameView gameView)
    {
        // Every target's coroutine is started in this first loop before any of them is awaited, so
        // all targets receive the item at the same time. The second loop then finishes only after
        // the longest of them has ended.
        // A null list is an empty tile, as for the throw: no target receives the item.
        List<YieldInstruction> coroutinesToWait = new List<YieldInstruction>();
        foreach(NPCController pcc in targets ?? new List<NPCController>())
        {
            coroutinesToWait.Add(StartCoroutine(pcc.DoWaitReceiveMolus(this, targetsAreMoving)));            
        }

        foreach(YieldInstruction coroutine in coroutinesToWait)
        {
            yield return coroutine;
        }

        // One extra frame is yielded after every target is done.
        yield return null;
    }

    public bool CanBeActivated()
    {
        // Always true; it reads no state, so NumberOfActivation plays no part here.
        return true;
    }

    /// <summary>
    /// Coroutine to call to throw the Molus on a tile then apply its Effect on the targets
    /// </summary>
    /// <param name="targetTile">the tile the Molus is thrown on</param>
    /// <param name="targets">the NPCs receiving the molus</param>
    /// <param name="targetsAreMoving">whether the targets are currently moving</param>
    /// <param name="gameView"></param>
    /// <returns>Yields when the throw animation and the application are finished</returns>
    public IEnumerator DoWaitThrowAndApplyMolusOnTargets(TileCoordinates targetTile, List<NPCController> targets, bool targetsAreMoving, GameView gameView)
    {
        // A null or empty target list counts as an empty tile. That switches the animation to its
        // empty-tile sounds and skips the camera zoom and shake.
        bool isTileEmpty = targets == null || targets.Count == 0;

        // The animation always starts from the hero's tile. Applying the effect starts only when
        // the animation coroutine returns, which happens at impact, before the trail has finished
        // fading.
        yield return StartCoroutine(DoWaitAnimationThrow(gameView.GetInfo_HeroCoordinates(), targetTile, isTileEmpty, gameView));

        // BEGIN MOLUS EFFECT APPLICATION //
        yield return StartCoroutine(DoWaitApplyMolusOnTargets(targets, targetsAreMoving, gameView));
        // END MOLUS EFFECT APPLICATION //
    }

    /// <summary>
    /// The base rule lets the target decide through CanApplyMolusEffectOfMolus; overrides can add
    /// further conditions.
    /// </summary>
    public virtual bool CanTarget(NPCController pcc)
    {
        // REMINDER : Additional Special Checks can be done
        return pcc.CanApplyMolusEffectOfMolus(this);
    }

    public virtual List<TileCoordinates> GetTargetableArea(TileCoordinates heroCoordinates, DirectionEnum heroDirection)
    {
        // Manual items aim where the hero faces; all other items use the direction stored on the
        // item itself.
        DirectionEnum direction = ActivationTrigger == MolusActivationTriggerEnum.ByPlayerManualActivation ? heroDirection : MolusDirection;
        List<TileCoordinates> result;
        switch (TargettableAreaShape)
        {
            case TargettableAreaShapeEnum.Circle:
                result = GameDataHelper.GetCircleCoordsAround(heroCoordinates, Radius);
                break;
            case TargettableAreaShapeEnum.Square:
                result = GameDataHelper.GetSquareCoordsAround(heroCoordinates, Radius);
                break;
            // Cross joins a horizontal and a vertical line of Radius tiles. Any tile listed by
            // both lines is removed by the filter below.
            case TargettableAreaShapeEnum.Cross:
                result = GameDataHelper.GetHorizontalCoordsAround(heroCoordinates, Radius);
                result.AddRange(GameDataHelper.GetVerticalCoordsAround(heroCoordinates, Radius));
                break;
            // DirectionLine takes the horizontal line when IsHorizontal(direction) holds, and
            // SideLine takes it when IsVertical(direction) holds. In every other case each shape
            // takes the vertical line.
            case TargettableAreaShapeEnum.DirectionLine:
                if (GameDataHelper.IsHorizontal(direction))
                {
                    result = GameDataHelper.GetHorizontalCoordsAround(heroCoordinates, Radius);
                }
                else
                {
                    result = GameDataHelper.GetVerticalCoordsAround(heroCoordinates, Radius);
                }

                break;
            case TargettableAreaShapeEnum.SideLine:
                if (GameDataHelper.IsVertical(direction))
                {
                    result = GameDataHelper.GetHorizontalCoordsAround(heroCoordinates, Radius);
                }
                else
                {
                    result = GameDataHelper.GetVerticalCoordsAround(heroCoordinates, Radius);
                }
                break;
            default:
                // Any shape without a case here throws instead of returning an empty area.
                throw new System.Exception("Invalid Call of GetTargetableArea on a MolusBehaviour (" + gameObject.name + ") with an invalid TargettableAreaShape :" + TargettableAreaShape);
        }

        // Tiles level with the hero are kept. Example: facing Up from (3,3), tile (5,3) stays and
        // (3,2) is removed because its y is below 3. Direction values without a case leave the
        // list unchanged.
        if (Target180DegreesOnly)
        {
            switch (direction)
            {
                case DirectionEnum.Up:
                    result.RemoveAll(e => e.y < heroCoordinates.y);
                    break;
                case DirectionEnum.Down:
                    result.RemoveAll(e => e.y > heroCoordinates.y);
                    break;
                case DirectionEnum.Right:
                    result.RemoveAll(e => e.x < heroCoordinates.x);
                    break;
                case DirectionEnum.Left:
                    result.RemoveAll(e => e.x > heroCoordinates.x);
                    break;
            }
        }

        // Removes duplicates and the hero's own tile, keeps tiles in the order they were first
        // seen, and relies on TileCoordinates' own equality for both tests.
        List<TileCoordinates> filteredResult = new List<TileCoordinates>();
        foreach (TileCoordinates tile in result)
        {
            if (!filteredResult.Contains(tile) && tile != heroCoordinates)
            {
                filteredResult.Add(tile);
            }

        }

        return filteredResult;
    }

    /// <summary>
    /// Animates the Molus throw (do not apply it on Target)
    /// </summary>
    /// <param name="sourceCoordinates">The coordinates to appear from</param>
    /// <param name="targetCoordinates">The coordinates to reach</param>
    /// <param name="isTileEmpty">Whether the target is empty or not (used to trigger different effects/sounds)</param>
    /// <param name="gameView"></param>
    /// <returns>a Coroutine to be called with StartCoroutine</returns>
    protected virtual IEnumerator DoWaitAnimationThrow(TileCoordinates sourceCoordinates, TileCoordinates targetCoordinates, bool isTileEmpty, GameView gameView)
    {
        //Instantiate a Molus at the given position but blank
        GameObject spriteGO = Instantiate(ScriptableObjectsManager.PrefabLibrary.ThrowableDefaultTrail);
        // The trail copies the item's sprite and starts at half size on the source tile.
        spriteGO.name = _poolObjectController.name + " trail";
        SpriteRenderer spriteRenderer = spriteGO.GetComponentInChildren<SpriteRenderer>();
        spriteRenderer.sprite = _poolObjectController.MolusSprite;
        spriteGO.transform.localScale = new Vector3(.5f, .5f, 1);
        Vector3 sourcePosition = GameDataHelper.GetPositionFromTileCoordinates(sourceCoordinates);
        spriteGO.transform.position = sourcePosition;


        // The throw sound plays before the code splits on whether there is a target tile, so it
        // plays in both cases.
        gameView.SoundManager.PlayThrowSound();

        // A null target tile means the item is thrown out of the pool with nowhere to go, and the
        // trail stays on the source tile instead of moving.
        if (targetCoordinates != null)
        {
            //Move it to the target position (faded out)
            Vector3 targetPosition = GameDataHelper.GetPositionFromTileCoordinates(targetCoordinates);
            float totalDuration = ScriptableObjectsManager.Settings.AnimationThrowMolusDuration;
            float fadeDuration = ScriptableObjectsManager.Settings.AnimationThrowMolusFadeDuration;

            // The coroutine resumes at this moment of impact, while the last fadeDuration of the
            // flight is still running.
            float durationBeforeImpact = totalDuration - fadeDuration;


            // ADDITIONAL CAMERA STUFF //
            if (!isTileEmpty)
            {
                // WAIT UNTIL THE END OF THE DURATIONS TO ZOOM AND FADE THE PARTICLE - ALSO SET A LOW ZOOM THAN 50% CAUSE THROWABLE IS "TOO MUCH IN FACE"
                StartCoroutine(gameView.DoWaitZoomCameraTo(targetPosition, 0.3f, 0.9f, fadeDuration));
            }
            // END ADDITIONAL CAMERA STUFF //

            spriteRenderer.DOFade(1, fadeDuration).SetEase(Ease.InCubic);
            // Worked timeline with totalDuration 1 and fadeDuration 0.2: impact comes at 0.8. The
            // trail grows to 1.1 until 0.5, shrinks to 0.7 from 0.5 to 0.8, grows to 1 from 0.8 to
            // 0.9, then shrinks to 0.5 from 0.9 to 1. Over the same last 0.2 it fades out and is
            // destroyed.
            spriteGO.transform.DOMove(targetPosition, totalDuration);
            spriteGO.transform.DOScale(1.1f, totalDuration / 2f);
            spriteGO.transform.DOScale(0.7f, (totalDuration / 2f) - fadeDuration).SetDelay(totalDuration / 2f);
            spriteGO.transform.DOScale(1, fadeDuration / 2).SetDelay(durationBeforeImpact);
            spriteGO.transform.DOScale(0.5f, fadeDuration / 2).SetDelay(durationBeforeImpact + (fadeDuration / 2));
            // Completing the fade-out destroys the trail. The coroutine does not wait for this and
            // has already returned at impact.
            spriteRenderer.DOFade(0, fadeDuration).SetEase(Ease.OutCubic).SetDelay(durationBeforeImpact).OnComplete(
                () =>
                {
                    Destroy(spriteGO);
                }
                );

            //Wait until the impact
            yield return new WaitForSeconds(durationBeforeImpact);

            //Make it explode once arrived
            if (!isTileEmpty)
            {
                // Only a hit on a character shakes the game zone and starts moving the camera back
                // from the zoom begun above. Both run as separate coroutines that nothing waits
                // on.
                gameView.SoundManager.PlayNPCHitSound();
                StartCoroutine(gameView.DoAnimationShakeGameZone());
                StartCoroutine(gameView.DoWaitMoveCameraBackToSavedSettings(2f));
            }
            else { gameView.SoundManager.PlayThrowOnWaterSound(); }
        }
        else
        {
            // Out-of-pool case: scale and fade share one duration, so durationBeforeImpact below
            // is 0 and the fade-out is queued with no delay.
            float fadeDuration = ScriptableObjectsManager.Settings.AnimationThrowOutOFPoolDuration;
            float scaleDuration = fadeDuration;
            spriteRenderer.DOFade(1, fadeDuration).SetEase(Ease.InCubic);
            spriteGO.transform.DOScale(1, scaleDuration);
            spriteGO.GetComponentInChildren<SpiralInverseMovement>().enabled = true;

            ParticleSystem particle = spriteGO.GetComponentInChildren<ParticleSystem>();
            ParticleSystem.MainModule mainModule = particle.main;
            // Scales particle lifetime by the ratio of the scale duration to the system's own
            // duration; for example, 0.5 over 2 gives a multiplier of 0.25.
            mainModule.startLifetimeMultiplier = scaleDuration / mainModule.duration;

            float durationBeforeImpact = scaleDuration - fadeDuration;

            spriteRenderer.DOFade(0, fadeDuration).SetEase(Ease.OutCubic).SetDelay(durationBeforeImpact).OnComplete(
                () =>
                {
                    particle.Stop();
                    Destroy(spriteGO, 0.2f); // need to give a sufficient Delay cause Particle needs one more frame to Setup properly
                }
                );
            gameView.SoundManager.PlayThrowOnNothingSound();
        }
      
    }
}
