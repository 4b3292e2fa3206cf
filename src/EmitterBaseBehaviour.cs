/*
 * Drives an NPC that spawns a pool object on a turn-based cycle held in _emitterState. Registering
 * a controller records its SkipXTurns and hooks its turn-start and turn-end events. While
 * preparing, each turn end with SkipXTurns at 0 advances the sprites one frame and arms the
 * emitter. The next turn start plays the emission sequence and spawns the object. LoopingMode then
 * either stops or loops at once, or waits for the spawned object's depop event before stopping or
 * looping.
 */
using System;
using UnityEngine;

public class EmitterBaseBehaviour : NPCBaseBehaviour {

    public GameObject EmittedPrefab;
    public int EmissionNbImages = 1;
    [Range(0, 1)]
    public float EmissionDuration = 0.4f;
    public EmitterLoopingModeEnum LoopingMode;
    public int DepoppingImageIndex = -1;

    /// <summary>
    /// Stopped and WaitingForDepop have no case in the turn-end switch. Stopped therefore ends all
    /// activity, and WaitingForDepop is left only through EmittedController_OnDepopEvent.
    /// </summary>
    protected EmitterBaseStateEnum _emitterState;

    /// <summary>
    /// Snapshot of the controller's SkipXTurns at registration; LoopEmitter writes it back so each
    /// cycle waits the same number of turns.
    /// </summary>
    private int _initialControllerSkipXTurns;

    protected override void RegisterNPCController(NPCController npcController) {
        base.RegisterNPCController(npcController);

        _initialControllerSkipXTurns = NPCController.Item.SkipXTurns;

        // A positive skip count sends the emitter through a preparation phase first; with 0 it
        // emits on the next turn start.
        if (_initialControllerSkipXTurns > 0) {
            _emitterState = EmitterBaseStateEnum.PreparingToEmit;
        }
        else {
            _emitterState = EmitterBaseStateEnum.WillEmit;
        }

        NPCController.OnTurnStartedEvent += NPCController_OnTurnStartedEvent;
        NPCController.OnTurnEndedEvent += NPCController_OnTurnEndedEvent;
    }

    protected override void UnregisterNPCController() {
        NPCController.OnTurnStartedEvent -= NPCController_OnTurnStartedEvent;
        NPCController.OnTurnEndedEvent -= NPCController_OnTurnEndedEvent;

        base.UnregisterNPCController();
    }

    private void NPCController_OnTurnStartedEvent(object sender, EventArgs e) {
        // Only an armed emitter reacts to a turn start.
        if (_emitterState == EmitterBaseStateEnum.WillEmit) {
            MultipleSpritesController[] multipleSpritesControllers = base.NPCController.SpritesTransform.GetComponentsInChildren<MultipleSpritesController>();
            for (int i = 0; i < multipleSpritesControllers.Length; i++) {
                // With the defaults, each sprite controller plays 1 frame over 0.4 s.
                multipleSpritesControllers[i].PlaySequence(this.EmissionNbImages, this.EmissionDuration);
            }

            _emitterState = EmitterBaseStateEnum.IsEmitting;

            Emit();
        }
    }

    protected virtual void NPCController_OnTurnEndedEvent(object sender, EventArgs e) {
        // Nothing moves on while the controller still has turns to skip.
        if (NPCController.Item.SkipXTurns == 0) {
            switch (_emitterState) {
                case EmitterBaseStateEnum.PreparingToEmit:
                    MultipleSpritesController[] multipleSpritesControllers = NPCController.SpritesTransform.GetComponentsInChildren<MultipleSpritesController>();

                    for (int i = 0; i < multipleSpritesControllers.Length; i++) {
                        // One frame per preparation step, so the sprite shows the emitter getting
                        // ready before it arms.
                        multipleSpritesControllers[i].GoToNextSprite(1.0f);
                    }

                    _emitterState = EmitterBaseStateEnum.WillEmit;
                    break;
                case EmitterBaseStateEnum.IsEmitting:
                    switch (LoopingMode) {
                        case EmitterLoopingModeEnum.StopAfterEmission:
                            StopEmitter();
                            break;
                        case EmitterLoopingModeEnum.LoopAfterEmission:
                            LoopEmitter();
                            break;
                        default:
                            // Depop-driven modes wait here; the depop handler, subscribed in Emit
                            // for exactly these modes, moves the state on.
                            _emitterState = EmitterBaseStateEnum.WaitingForDepop;
                            break;
                    }
                    break;
                case EmitterBaseStateEnum.EmittedIsDepopping:
                case EmitterBaseStateEnum.EmittedIsSelfDepopping:
                    // StopAfterAnyDepop stops on either kind of depop and LoopAfterAnyDepop loops
                    // on either. LoopAfterEmittedSelfDepopOnly loops only after a self depop and
                    // stops after any other. A mode matching neither branch leaves the state
                    // unchanged.
                    if (LoopingMode == EmitterLoopingModeEnum.StopAfterAnyDepop || (LoopingMode == EmitterLoopingModeEnum.LoopAfterEmittedSelfDepopOnly && _emitterState != EmitterBaseStateEnum.EmittedIsSelfDepopping)) {
                        StopEmitter();
                    }
                    else if (LoopingMode == EmitterLoopingModeEnum.LoopAfterAnyDepop || (LoopingMode == EmitterLoopingModeEnum.LoopAfterEmittedSelfDepopOnly && _emitterState == EmitterBaseStateEnum.EmittedIsSelfDepopping)) {
                        LoopEmitter();
                    }
                    break;
            }
        }
    }

    private void EmittedController_OnDepopEvent(object sender, DepopEventArgs e) {
        // -1 disables the override; any other value is the frame forced on every sprite controller
        // when the emitted object depops.
        if (DepoppingImageIndex != -1) {
            MultipleSpritesController[] multipleSpritesControllers = NPCController.SpritesTransform.GetComponentsInChildren<MultipleSpritesController>();
            for (int i = 0; i < multipleSpritesControllers.Length; i++) {
                // This ForceCurrentSprite allows the emitter to play the last sequence and keep it as it is for waterdraught or wait for nextCrashRestorePosition to restore it back to initial for wind tunnel
                multipleSpritesControllers[i].ForceCurrentSprite(DepoppingImageIndex, 1.0f);
            }
        }
        
        // Only records the kind of depop; the stop-or-loop decision waits for the next turn end
        // with SkipXTurns at 0.
        if (e.DepopType == PoolObjectDepopTypeEnum.SelfRequest) {
            _emitterState = EmitterBaseStateEnum.EmittedIsSelfDepopping;
        }
        else {
            _emitterState = EmitterBaseStateEnum.EmittedIsDepopping;
        }
    }

    private void Emit() {
        // The emitted object is a 1x1 tile on the emitter's own coordinates, facing its current
        // direction.
        PoolObject item = new PoolObject(new TiledItem(new Entity(EmittedPrefab, EntityTypeEnum.Object), null, NPCController.CurrentCoordinates, 1, 1, NPCController.CurrentDirection, false));
        PoolObjectController newController = NPCController.EmitPoolObject(item);

        // The two emission-based modes decide at the next turn end and need no depop notice.
        if (LoopingMode != EmitterLoopingModeEnum.StopAfterEmission && LoopingMode != EmitterLoopingModeEnum.LoopAfterEmission) {
            newController.OnDepopEvent += EmittedController_OnDepopEvent;
        }
    }

    private void StopEmitter() {
        MultipleSpritesController[] multipleSpritesControllers = NPCController.SpritesTransform.GetComponentsInChildren<MultipleSpritesController>();

        for (int i = 0; i < multipleSpritesControllers.Length; i++) {
            // Every sprite controller rests on its last frame, Data.Length - 1.
            multipleSpritesControllers[i].ForceCurrentSprite(multipleSpritesControllers[i].Data.Length - 1, 1.0f);
        }

        _emitterState = EmitterBaseStateEnum.Stopped;
    }

    private void LoopEmitter() {
        MultipleSpritesController[] multipleSpritesControllers = NPCController.SpritesTransform.GetComponentsInChildren<MultipleSpritesController>();

        for (int i = 0; i < multipleSpritesControllers.Length; i++) {
            multipleSpritesControllers[i].ForceCurrentSprite(0, 1.0f);
        }

        // Restores the recorded skip count, e.g. 2, so those turns pass again before preparation
        // resumes; with 0 the emitter rearms at once.
        NPCController.UpdateSkipXTurns(_initialControllerSkipXTurns);

        if (_initialControllerSkipXTurns > 0) {
            _emitterState = EmitterBaseStateEnum.PreparingToEmit;
        }
        else {
            _emitterState = EmitterBaseStateEnum.WillEmit;
        }
    }
}
