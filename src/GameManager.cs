/*
 * Runs a turn-based level played on tile grids split into pools. DoWaitSetupGame loads the map,
 * builds controllers for every pool and selects pool 1. A player turn moves the hero one step per
 * allowed move in DoAttemptMoveHero, resolving pick-ups, encounters and portals, then starts
 * DoStartComputerTurn. That turn predicts every NPC and moving object step, settles crashes,
 * drownings and shared-tile layouts, animates the moves, applies the results and hands back to
 * DoStartPlayerTurn. Turn code edits the per-pool controller dictionaries, read through
 * CurrentPoolId, together with the Level model, while inventory, pick-up and use records feed the
 * objective results that UpdateLevelResult saves on a win.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Only one GameManager may sit on a GameObject; Awake fetches GamePage and GameView from this same
/// GameObject, so both must be attached beside it.
/// </summary>
[DisallowMultipleComponent]
public class GameManager : MonoBehaviour
{
    #region Inspector

    /// <summary>
    /// Holder of the shared SoundManager and TmxController components; Awake reads it directly, and
    /// the SoundManager property looks it up by tag when it is empty.
    /// </summary>
    public GameObject GlobalControllers;

    #endregion
    #region Fields

    private HeroController _heroController;
    private GamePage _gamePage;
    private GameView _gameView;
    private SoundManager _soundManager;
    private TmxController _tmxController;
    /// <summary>
    /// Inventory slots for moluses picked up for manual use, sized to NbInventorySlotsInLevel in
    /// DoWaitSetupGame; a null entry is a free slot, and a slot index is also the index of its
    /// button on the game page.
    /// </summary>
    private PoolObjectController[] _activableMoluses;
    /// <summary>
    /// Index of the inventory slot being selected, or -1 when none is; AttemptMolusManualActivation
    /// compares against it so that a second click on the same slot becomes a cancel.
    /// </summary>
    private int _selectedMolusIndex = -1;
    /// <summary>
    /// Model items the hero touched during this play; PickUp objectives compare them to their
    /// targets by prefab name.
    /// </summary>
    private List<PoolObject> _pickedUpPoolObjects;
    /// <summary>
    /// Moluses the hero really used, each listed once; Use and DontUse objectives read it when the
    /// level is won.
    /// </summary>
    private List<PoolObjectController> _usedMoluses;
    /// <summary>
    /// Tiles highlighted for the current throw target; StopHighlightTargetableArea empties this
    /// list rather than nulling it, so a second stop finds nothing to undo.
    /// </summary>
    private List<TileCoordinates> _selectedMolusTargetableArea;
    /// <summary>
    /// Player turn counter shown by the game page; it grows on every call to DoStartPlayerTurn,
    /// including turns that end up skipped.
    /// </summary>
    private int _nbMoves = 0;
    /// <summary>
    /// Set when the hero ends a step on a portal and the camera zooms on it; the next move attempt
    /// sends the camera back and clears it.
    /// </summary>
    private bool _isHeroOnPortal = false;
    /// <summary>
    /// Objective results as they stood before the last UpdateLevelResult; it stays null until the
    /// first win of this session, and HasObjectiveResultChanged compares against it.
    /// </summary>
    private ObjectiveResultEnum[] _previousObjectiveResults = null;

    #endregion
    #region Accessors

    /// <summary>
    /// Level model loaded by the TmxController; turn code removes entries from its pool Items and
    /// Characters lists in step with the controller lists.
    /// </summary>
    public Level Level { get; private set; }
    /// <summary>
    /// Id of the pool the turn logic works on; CurrentPoolNPCs, CurrentPoolFloatingObjects, the
    /// water lookups and every model lookup key on it.
    /// </summary>
    public int CurrentPoolId { get; private set; }
    /// <summary>
    /// Rewires the hero's three molus effect events whenever the controller changes: the old one is
    /// unsubscribed before the new one is subscribed, so assigning the same instance twice leaves
    /// one handler of each, and assigning null only detaches.
    /// </summary>
    public HeroController HeroController
    {
        get { return _heroController; }
        private set
        {
            // unsubscribe
            if (_heroController != null)
            {
                _heroController.OnActiveMolusEffectRemovedEvent -= HeroController_OnMolusEffectRemovedEvent;
                _heroController.OnActiveMolusEffectSetupEvent -= HeroController_OnMolusEffectAppliedEvent;
                _heroController.OnMolusEffectLastForXTurnsChangedEvent -= HeroController_OnMolusEffectLastForXTurnsChangedEvent;
            }
            _heroController = value;
            // subscribe
            if (_heroController != null)
            {
                _heroController.OnActiveMolusEffectRemovedEvent += HeroController_OnMolusEffectRemovedEvent;
                _heroController.OnActiveMolusEffectSetupEvent += HeroController_OnMolusEffectAppliedEvent;
                _heroController.OnMolusEffectLastForXTurnsChangedEvent += HeroController_OnMolusEffectLastForXTurnsChangedEvent;

            }
        }
    }
    /// <summary>
    /// Per pool id, a Width by Height grid of water controllers indexed [x, y], with null in cells
    /// that have no water in that pool.
    /// </summary>
    public Dictionary<int, WaterController[,]> WaterControllers { get; private set; }
    /// <summary>
    /// Portals of every pool in one list; DoTakePortal finds a destination by PortalId across all
    /// of them.
    /// </summary>
    public List<PortalController> PortalControllers { get; private set; }
    /// <summary>
    /// Per pool id, the live lists of NPC and object controllers; drowning and depop remove entries
    /// from these same lists through CurrentPoolNPCs and CurrentPoolFloatingObjects.
    /// </summary>
    public Dictionary<int, List<NPCController>> NPCControllers { get; private set; }
    public Dictionary<int, List<PoolObjectController>> FloatingObjectControllers { get; private set; }

    #endregion
    #region Methods - Unity Builtins

    private void Awake()
    {
        // Both views are required on this GameObject; the game flow methods use them without a
        // null check.
        _gamePage = gameObject.GetComponent<GamePage>();
        _gameView = gameObject.GetComponent<GameView>();
        // The sound manager is created on GlobalControllers if absent, while the TmxController
        // must already be there for DoWaitSetupGame to load anything.
        _soundManager = GlobalControllers.SafeGetComponent<SoundManager>(ifNullCreate: true);
        _tmxController = GlobalControllers.SafeGetComponent<TmxController>();
    }
    /// <summary>
    /// Lazy accessor for sound: when the field is empty it finds the GlobalControllers object by
    /// the configured tag when needed, gets or creates the SoundManager there and caches it for
    /// later calls.
    /// </summary>
    private SoundManager SoundManager
    {
        get
        {
            if (_soundManager == null)
            {
                if (GlobalControllers == null)
                {
                    GlobalControllers = GameObject.FindGameObjectWithTag(ScriptableObjectsManager.Settings.GlobalControllersTag);
                }
                _soundManager = GlobalControllers.SafeGetComponent<SoundManager>(ifNullCreate: true);
            }
            return _soundManager;
        }
    }
    /// <summary>
    /// Setting the property to null runs its unsubscribe branch, so the hero's events stop calling
    /// handlers on this destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        // unsubscribe
        HeroController = null;
    }

    #endregion
    #region Methods - Level

    /// <summary>
    /// Setup coroutine: loads the map and level, resets inventory, used moluses and move count,
    /// builds every controller through SetupLevel, then selects pool 1; callers must wait for it
    /// before starting any turn.
    /// </summary>
    public IEnumerator DoWaitSetupGame()
    {
        // Yielding the started coroutine waits for the map load to finish, since LoadCurrentLevel
        // reads that map.
        yield return StartCoroutine(_tmxController.LoadCurrentTmxMap());

        Level = _tmxController.LoadCurrentLevel();
        _pickedUpPoolObjects = new List<PoolObject>();

        // #MOLUS
        _activableMoluses = new PoolObjectController[NbInventorySlotsInLevel];
        for (int i = 0; i < NbInventorySlotsInLevel; i++)
        {
            _activableMoluses[i] = null;
        }
        _usedMoluses = new List<PoolObjectController>();

        _nbMoves = 0;

        SetupLevel();

        // Play starts in pool id 1; ChangeCurrentPool throws if the level has no pool with that
        // id.
        ChangeCurrentPool(1);

        // Chapter 1, level 1 shows the tutorial arrow, which DoStartPlayerTurn hides again once a
        // turn starts.
        if (Level.Chapter == 1 && Level.Number == 1)
        {
            StartCoroutine(_gameView.DoDisplayTutorialArrow());
        }

        yield return true;
    }
    /// <summary>
    /// Starts the leave animations of the hero and of the given pool's NPCs and objects, then the
    /// view's exit coroutine; nothing here waits for them, so the caller carries on while they
    /// play.
    /// </summary>
    public void ExitPool(int poolId)
    {
        HeroController.PopBehaviour.AnimateOnExitPool();
        foreach (NPCController npcController in NPCControllers[poolId])
        {
            npcController.PopBehaviour.AnimateOnExitPool();
        }
        foreach (PoolObjectController floatingObjectController in FloatingObjectControllers[poolId])
        {
            floatingObjectController.PopBehaviour.AnimateOnExitPool();
        }

        StartCoroutine(_gameView.DoWaitExitPool(poolId));
    }
    public IEnumerator DoWaitEnterCurrentPool(bool isSamePool)
    {
        // The camera move to the pool's stored position and zoom is started first, so the enter
        // animations below play while the camera travels.
        var gameViewEnterCurrentPoolCoroutine = StartCoroutine(_gameView.DoWaitEnterCurrentPool(Level.GetPool(CurrentPoolId).CameraPos, Level.GetPool(CurrentPoolId).CameraZoomLevel));

        // When a portal leads back into the same pool nobody left it, so no enter animation is
        // played.
        if (!isSamePool)
        {
            HeroController.PopBehaviour.AnimateOnEnterPool();
            foreach (NPCController npcController in NPCControllers[CurrentPoolId])
            {
                npcController.PopBehaviour.AnimateOnEnterPool();
            }
            foreach (PoolObjectController floatingObjectController in FloatingObjectControllers[CurrentPoolId])
            {
                floatingObjectController.PopBehaviour.AnimateOnEnterPool();
            }
        }

        // Waits only for the camera coroutine; the pop animations are not awaited.
        yield return gameViewEnterCurrentPoolCoroutine;
    }
    /// <summary>
    /// Builds all controllers and static visuals for the loaded Level: grounds once for the level,
    /// then per pool its water grid, objects, characters and decorations, then level decorations,
    /// portals, the hero and the stored objective results. Each controller collection is recreated,
    /// so a second call drops the previous lookups.
    /// </summary>
    private void SetupLevel()
    {
        if (Level != null && Level.Pools != null)
        {
            PortalControllers = new List<PortalController>();
            WaterControllers = new Dictionary<int, WaterController[,]>();
            NPCControllers = new Dictionary<int, List<NPCController>>();
            FloatingObjectControllers = new Dictionary<int, List<PoolObjectController>>();

            _gameView.ResetCurrentLevel();

            #region Grounds

            // Grounds form one grid for the whole level, shared by every pool, and are drawn on
            // the level layer without a controller.
            for (int x = 0; x < Level.Width; x++)
            {
                for (int y = 0; y < Level.Height; y++)
                {
                    Ground ground = Level.Grounds[x, y];
                    if (ground != null)
                    {
                        _gameView.SetupUncontrolledItem(ground, PoolLayerEnum.Level);
                    }
                }
            }

            #endregion

            foreach (Pool pool in Level.Pools)
            {
                #region Waters

                // Every pool gets a full grid even with no water, so WaterControllers lookups
                // never miss a pool id that exists in Level.Pools.
                WaterControllers[pool.Id] = new WaterController[Level.Width, Level.Height];
                for (int x = 0; x < Level.Width; x++)
                {
                    for (int y = 0; y < Level.Height; y++)
                    {
                        TiledItem water = pool.Water[x, y];
                        if (water != null)
                        {
                            WaterControllers[pool.Id][x, y] = _gameView.SetupControlledItem<WaterController, TiledItem>(water);
                        }
                    }
                }

                #endregion
                #region Items

                FloatingObjectControllers[pool.Id] = new List<PoolObjectController>();
                if (pool.Items != null)
                {
                    foreach (TiledItem item in pool.Items)
                    {
                        // Only Object entities get a controller and take part in turns; any other
                        // item type is drawn as a static visual on the pool layer.
                        switch (item.Entity.EntityType)
                        {
                            case EntityTypeEnum.Object:
                                FloatingObjectControllers[pool.Id].Add(_gameView.SetupControlledItem<PoolObjectController, PoolObject>(item as PoolObject));
                                break;
                            default:
                                _gameView.SetupUncontrolledItem(item, PoolLayerEnum.Pool);
                                break;
                        }
                    }
                }
                
                NPCControllers[pool.Id] = new List<NPCController>();
                if (pool.Characters != null)
                {
                    foreach (Character character in pool.Characters)
                    {
                        NPCControllers[pool.Id].Add(_gameView.SetupControlledItem<NPCController, Character>(character));
                    }
                }

                if (pool.Decos != null)
                {
                    foreach (var item in pool.Decos)
                    {
                        _gameView.SetupUncontrolledItem(item, PoolLayerEnum.Pool);
                    }
                }

                // Init runs only after every controller of this pool exists, so their pop
                // behaviours start from a fully built pool.
                foreach (NPCController npcController in NPCControllers[pool.Id])
                {
                    npcController.PopBehaviour.Init();
                }
                foreach (PoolObjectController floatingObjectController in FloatingObjectControllers[pool.Id])
                {
                    floatingObjectController.PopBehaviour.Init();
                }

                #endregion
            }

            #region Decos

            if (Level.Decos != null)
            {
                foreach (var item in Level.Decos)
                {
                    _gameView.SetupUncontrolledItem(item, PoolLayerEnum.Level);
                }
            }
            
            #endregion
            #region Portals

            if (Level.Portals != null)
            {
                foreach (Portal portal in Level.Portals)
                {
                    PortalControllers.Add(_gameView.SetupControlledItem<PortalController, Portal>(portal));
                }
            }
            
            #endregion
            #region Hero

            if (Level.Hero != null)
            {
                // Assigning through the property subscribes the molus effect handlers to the new
                // hero.
                HeroController = _gameView.SetupControlledItem<HeroController, Character>(Level.Hero);
                HeroController.PopBehaviour.Init();
            }

            #endregion
            #region Objective

            // Makes sure the stored result has one fulfilment entry per leading non-null
            // objective, so CheckForObjectiveIndicatorAnimation can index it from 0 to
            // NbObjectivesInLevel - 1.
            if (NbObjectivesInLevel > 0)
            {
                UserLevelResult currentResult = UserDataManager.GetCurrentLevelResult();
                if (currentResult == null)
                {
                    currentResult = new UserLevelResult(UserDataManager.CurrentChapter, UserDataManager.CurrentLevel, false);
                }
                if (currentResult.ObjectivesFulfilment == null || currentResult.ObjectivesFulfilment.Length == 0)
                {
                    // A fresh array is sized to the full objective list, which is never shorter
                    // than NbObjectivesInLevel, so the fill loop below does not run on it and its
                    // entries keep the enum's default value.
                    currentResult.ObjectivesFulfilment = new ObjectiveResultEnum[Level.Objectives.Count];
                }
                // A result kept from fewer objectives grows to the level's count, the new ones not fulfilled.
                int nbStoredResults = currentResult.ObjectivesFulfilment.Length;
                // For example, 1 stored result and NbObjectivesInLevel 3: the array grows to 3 and
                // the loop starting at index 1 marks entries 1 and 2 NotFulfil, keeping entry 0 as
                // stored.
                if (nbStoredResults < NbObjectivesInLevel)
                {
                    Array.Resize(ref currentResult.ObjectivesFulfilment, NbObjectivesInLevel);
                }
                for (int i = nbStoredResults; i < NbObjectivesInLevel; i++)
                {
                    currentResult.ObjectivesFulfilment[i] = ObjectiveResultEnum.NotFulfil;
                }
            }

            #endregion
        }
        else
        {
            DebugHelper.LogError("SetupLevel : level or its pool are null");
        }
    }

    /// <summary>
    /// Switches which pool the turn logic and lookups use, after checking the id exists in the
    /// level; camera moves and animations are left to ExitPool and DoWaitEnterCurrentPool.
    /// </summary>
    public void ChangeCurrentPool(int poolId, bool setSpritesAlphaTo0 = true)
    {
        if (Level.GetPool(poolId) == null)
        {
            throw new Exception("ChangeCurrentPool : pool id " + poolId + " is null");
        }

        CurrentPoolId = poolId;
    }

    #endregion

    #region Methods - Game Flow

    /// <summary>
    /// Player turn start: first lets DoSkipPlayerTurnIfCannotMove end the turn for a hero with no
    /// move; otherwise the page is told to accept input, which then arrives through
    /// AttemptHeroDirection or AttemptMolusManualActivation.
    /// </summary>
    public IEnumerator DoStartPlayerTurn()
    {
        // Coroutine<bool> carries the bool the skip coroutine yields last, read once it has
        // finished.
        Coroutine<bool> skipPlayerTurn = this.StartCoroutine<bool>(DoSkipPlayerTurnIfCannotMove());
        yield return skipPlayerTurn.coroutine;

        if (!skipPlayerTurn.Value)
        {
            _gamePage.StartPlayerTurn();
        }

        // The counter grows even when the turn was skipped, so a skipped turn still counts as a
        // move.
        _nbMoves++;
        _gamePage.UpdateNbMovesDisplay(_nbMoves);

        if (Level.Chapter == 1 && Level.Number == 1 && _nbMoves > 0)
        {
            _gameView.HideTutorialArrow();
        }
    }
    /// <summary>
    /// Yields true last when the hero has no first move this turn: a hero that will skip forever
    /// loses, any other waits the configured pause, ends its turn and starts the computer turn. In
    /// both cases the caller must not open player input.
    /// </summary>
    private IEnumerator DoSkipPlayerTurnIfCannotMove()
    {
        bool mustSkip = false;
        if (!HeroController.CanMove(1))
        {
            mustSkip = true;

            if (HeroController.WillSkipTurnForever)
            {
                StartCoroutine(DoLose());
            }
            else
            {
                yield return new WaitForSeconds(ScriptableObjectsManager.Settings.SkipPlayerTurnDuration);
                HeroController.EndTurn();
                StartCoroutine(DoStartComputerTurn());
            }
        }
        yield return mustSkip;
    }
    /// <summary>
    /// Portal step: a destination id above zero moves the hero to the matching portal, possibly in
    /// another pool, and gives the turn back to the player; zero or less ends the level as a win.
    /// </summary>
    private IEnumerator DoTakePortal(PortalController originPortal)
    {
        if (originPortal.Item.DestinationId > 0)
        {
            // Destinations are matched by PortalId among the portals of every pool;
            // SingleOrDefault also throws when two portals share that id.
            PortalController destinationPortal = PortalControllers.SingleOrDefault(p => p.Item.PortalId == originPortal.Item.DestinationId);
            if (destinationPortal == null)
            {
                throw new Exception("DoTakePortal : destination's portal is null");
            }

            // The hero loses any active molus effect and gets back its base prefab and a 1 by 1
            // size before being placed on the destination's water tile, facing its arrival
            // direction; the view refresh then shows the change.
            HeroController.ForceRemoveActiveMolusEffect(false);
            HeroController.Item.Entity.Prefab = _tmxController.HeroPrefab;
            HeroController.Item.Width = 1;
            HeroController.Item.Height = 1;
            HeroController.Item.Direction = destinationPortal.GetArrivalDirection();
            HeroController.Item.Coordinates = destinationPortal.GetWaterTile();
            HeroController.RefreshItemView();

            // Same-pool trips skip ExitPool and the enter animations, but the camera still moves
            // to the pool's settings.
            bool isSamePool = destinationPortal.Item.PoolId == originPortal.Item.PoolId;

            if (!isSamePool)
            {
                ExitPool(CurrentPoolId);
            }

            // ChangeCurrentPool must run before DoWaitEnterCurrentPool, which reads the camera
            // settings and controller lists of CurrentPoolId.
            ChangeCurrentPool(destinationPortal.Item.PoolId);

            SoundManager.PlayPortalSound();

            yield return StartCoroutine(DoWaitEnterCurrentPool(isSamePool));

            destinationPortal.StartHighlight();

            // The turn goes straight back to the player; DoAttemptMoveHero starts no computer turn
            // after a portal trip.
            _gamePage.StartPlayerTurn();
        }
        else
        {
            StartCoroutine(DoWin());
        }
        yield return null;
    }
    /// <summary>
    /// Win: results are computed and saved first, then the camera zoom and the page's win sequence
    /// start together without being awaited.
    /// </summary>
    private IEnumerator DoWin()
    {
        UpdateLevelResult();

        Vector3 pos = GameDataHelper.GetPositionFromTiledItem(HeroController.Item);
        StartCoroutine(_gameView.DoWaitZoomCameraTo(pos, posLerpPercent: 0.2f, zoomPercent: 0.85f, duration: 6.0f));
        StartCoroutine(_gamePage.ManageWin());
        yield return null;
    }
    /// <summary>
    /// Lose: the same camera zoom as a win, followed by the page's lost sequence; nothing is saved.
    /// </summary>
    private IEnumerator DoLose()
    {
        Vector3 pos = GameDataHelper.GetPositionFromTiledItem(HeroController.Item);
        StartCoroutine(_gameView.DoWaitZoomCameraTo(pos, posLerpPercent: 0.2f, zoomPercent: 0.85f, duration: 6.0f));
        StartCoroutine(_gamePage.ManageLost());
        yield return null;
    }

    /// <summary>
    /// Computer turn, one move index per pass: each pass collects the NPCs and objects that can
    /// make move currentMove, predicts their targets, settles frontal crashes, drownings and
    /// shared-tile layouts, animates every moving controller, then applies encounters and removals.
    /// Passes repeat until nobody can move, then the player turn starts unless the hero was caught.
    /// </summary>
    public IEnumerator DoStartComputerTurn()
    {
        foreach (var npc in CurrentPoolNPCs)
        {
            npc.StartTurn();
        }

        bool moveWillAbruptlyEndTurn = false;
        int currentMove = 1;
        while (true)
        {
            // Only controllers that have a move with this index take part in prediction; the list
            // is rebuilt each pass because drowning and depop shrink the pool lists.
            List<IMoveableAIController> moveableControllers = CurrentPoolNPCs.Where(e => e.CanMove(currentMove)).Select(f => f as IMoveableAIController).ToList();
            moveableControllers.AddRange(CurrentPoolFloatingObjects.Where(e => e.CanMove(currentMove)).Select(f => f as IMoveableAIController));

            if (moveableControllers.Count > 0)
            {
                // Each participant is first assumed to complete its move; the collision steps that
                // follow may mark bounce backs instead.
                moveableControllers.ForEach(e => e.WillCompleteMove = true);

                // SetForseenBounceBack works on the new list returned by
                // SetForseenCoordsAndDirection, so its removals leave moveableControllers
                // untouched.
                SetForseenBounceBack(SetForseenCoordsAndDirection(currentMove, moveableControllers));

                #region Forsee drowning

                List<PoolObjectController> forseenCollateralFloatingObjectsToDestroy = new List<PoolObjectController>();
                // Drowning is predicted from foreseen positions before anything moves; the
                // returned lists are applied only after the animations.
                List<NPCController> forseenNPCsToDrown = ForseeNPCsToDrown(out forseenCollateralFloatingObjectsToDestroy);

                #endregion
                #region Forsee rearrange

                // Rearrangement offsets come from the foreseen positions and are set before any
                // move coroutine starts.
                SetForseenRearrange();

                #endregion
                #region Move

                // Every controller with moveable AI gets a move coroutine, including ones that
                // take no part in this pass, and all are started before any is awaited.
                List<IMoveableAIController> allMoveableControllers = CurrentPoolNPCs.Where(e => e.HasMoveableAIBehaviour).Select(e => e as IMoveableAIController).ToList();
                allMoveableControllers.AddRange(CurrentPoolFloatingObjects.Where(e => e.HasMoveableAIBehaviour).Select(e => e as IMoveableAIController));
                List<YieldInstruction> moveablesToWait = new List<YieldInstruction>();
                foreach (IMoveableAIController moveableController in allMoveableControllers)
                {
                    moveablesToWait.Add(StartCoroutine(moveableController.MoveableAIBehaviour.DoWaitMove(_gameView)));
                }
                // Yielding the started coroutines one after another lets them all run at once; the
                // loop ends when the slowest has finished.
                foreach (YieldInstruction coroutine in moveablesToWait)
                {
                    yield return coroutine;
                }

                #endregion
                #region Apply moves

                #region Hero Encounters

                // The hero check reads the pool's model characters; an NPC on any hero tile loses
                // the game and breaks out before the end of turn, so no player turn is started.
                if (ExistsNPCsOnTilesFromModel(HeroController.GetCurrentOccupiedTiles()))
                {
                    moveWillAbruptlyEndTurn = true;
                    StartCoroutine(DoLose());
                    break;
                }

                #endregion
                #region Drowning NPCs

                // Foreseen drowned NPCs leave the model, the live list and the scene; the drown
                // animation gets only the model item because the GameObject is destroyed at once.
                foreach (NPCController forseenNPCsToDrownController in forseenNPCsToDrown)
                {
                    StartCoroutine(_gameView.DoAnimationDrown(forseenNPCsToDrownController.Item));
                    Level.GetPool(CurrentPoolId).Characters.Remove(forseenNPCsToDrownController.Item);
                    CurrentPoolNPCs.Remove(forseenNPCsToDrownController);
                    DebugHelper.Log(forseenNPCsToDrownController.name + " has been removed (drowned)");
                    DestroyImmediate(forseenNPCsToDrownController.gameObject);
                }
                foreach (PoolObjectController forseenCollateralFloatingObjectsToDestroyController in forseenCollateralFloatingObjectsToDestroy)
                {
                    StartCoroutine(DoWaitDepopPoolObject(forseenCollateralFloatingObjectsToDestroyController, PoolObjectDepopTypeEnum.Dump));
                }

                #endregion
                #region Trigger Floating Objects

                // Iterates a copy: DoWaitDepopPoolObject removes the object from
                // CurrentPoolFloatingObjects before its first yield, which would otherwise change
                // the list being enumerated.
                List<PoolObjectController> poolObjects = CurrentPoolFloatingObjects.Select(e => e).ToList();
                List<PoolObjectController> moveablePoolObjects = new List<PoolObjectController>();
                foreach (PoolObjectController floatingObject in poolObjects)
                {
                    if (floatingObject.HasMoveableAIBehaviour)
                    {
                        moveablePoolObjects.Add(floatingObject);
                    }
                    else
                    {
                        List<TileCoordinates> floatingObjectTile = floatingObject.GetCurrentOccupiedTiles();
                        List<NPCController> npcsOnTile = GetNPCsOnTiles(floatingObjectTile);

                        // A resting object under an NPC is consumed: one whose molus fires on any
                        // character applies to every NPC there and is awaited, any other is
                        // dumped.
                        if (npcsOnTile.Count > 0)
                        {
                            if (floatingObject.HasMolusBehaviour && floatingObject.MolusBehaviour.ActivationTrigger == MolusActivationTriggerEnum.OnEncounterAnyCharacter)
                            {
                                StartCoroutine(DoWaitDepopPoolObject(floatingObject, PoolObjectDepopTypeEnum.EncounterNPC));

                                yield return StartCoroutine(floatingObject.MolusBehaviour.DoWaitApplyMolusOnTargets(npcsOnTile, true, _gameView));
                            }
                            else
                            {
                                StartCoroutine(DoWaitDepopPoolObject(floatingObject, PoolObjectDepopTypeEnum.Dump));
                            }
                        }
                    }
                }

                #endregion
                #region Trigger Moving Molus

                // Moving objects are resolved after resting ones: touching the hero hands the
                // molus to the hero, touching NPCs applies it to them, and otherwise an object
                // sharing its tile with another, or marked for destruction by a frontal crash, is
                // collected for dumping.
                List<PoolObjectController> poolObjectsToDepop = new List<PoolObjectController>();
                foreach (PoolObjectController movingMolus in moveablePoolObjects)
                {
                    List<TileCoordinates> movingMolusTile = movingMolus.GetCurrentOccupiedTiles();
                    if (GameDataHelper.ExistsAreaIntersection(movingMolusTile, HeroController.GetCurrentOccupiedTiles()))
                    {
                        StartCoroutine(DoWaitDepopPoolObject(movingMolus, PoolObjectDepopTypeEnum.EncounterHero));

                        yield return StartCoroutine(HeroController.DoWaitReceiveMolus(movingMolus.MolusBehaviour, false));
                    }
                    else
                    {
                        List<NPCController> npcsOnTile = GetNPCsOnTiles(movingMolusTile);

                        if (npcsOnTile.Count > 0)
                        {
                            StartCoroutine(DoWaitDepopPoolObject(movingMolus, PoolObjectDepopTypeEnum.EncounterNPC));

                            yield return StartCoroutine(movingMolus.MolusBehaviour.DoWaitApplyMolusOnTargets(npcsOnTile, true, _gameView));
                        }
                        else
                        {
                            List<PoolObjectController> floatingObjectsOnTile = GetFloatingObjectsOnTiles(movingMolusTile);
                            // The tile list includes the moving object itself, so a count above 1
                            // means another object is there too; two moving objects ending on
                            // (4,2) each collect both, and the Contains check keeps each once.
                            if (floatingObjectsOnTile.Count > 1 || movingMolus.ForseenBounceBackFromFrontalCrash == BounceBackTypeEnum.BounceBackAndGetDestroyed)
                            {
                                foreach (PoolObjectController floatingObject in floatingObjectsOnTile)
                                {
                                    if (!poolObjectsToDepop.Contains(floatingObject))
                                    {
                                        poolObjectsToDepop.Add(floatingObject);
                                    }
                                }
                            }
                        }
                    }
                }
                // Dumps start only after the loop, so every collected object is depopped once
                // however many moving objects collected it.
                foreach (PoolObjectController poolObjectToDepop in poolObjectsToDepop)
                {
                    StartCoroutine(DoWaitDepopPoolObject(poolObjectToDepop, PoolObjectDepopTypeEnum.Dump));
                }

                #endregion
                #region Over-crowded tiles

                // Tiles with more than four NPCs are cleared after all encounters of this pass.
                DrownOverCrowdedTiles();

                #endregion
                #region End NPC moves

                // EndMove runs on every surviving NPC, moved or not.
                foreach (NPCController npc in CurrentPoolNPCs)
                {
                    npc.EndMove();
                }

                #endregion
                #region End PoolObject moves && self request depop

                foreach (PoolObjectController floatingObject in CurrentPoolFloatingObjects)
                {
                    floatingObject.EndMove();
                }

                // Self-requested removals are read after EndMove and gathered into a copy before
                // depop edits the live list.
                List<PoolObjectController> requestingDepopObjects = CurrentPoolFloatingObjects.Where(e => e.IsRequestingDepop).ToList();
                foreach (PoolObjectController requestingDepopObject in requestingDepopObjects)
                {
                    StartCoroutine(DoWaitDepopPoolObject(requestingDepopObject, PoolObjectDepopTypeEnum.SelfRequest));
                }

                #endregion

                #endregion

                // The next pass asks for the following move index; the loop ends on the first pass
                // where no controller can move.
                currentMove++;
            }
            else
            {
                break;
            }
        }

        // A caught hero has already ended the turn through DoLose; otherwise every NPC ends its
        // turn and the player turn begins.
        if (!moveWillAbruptlyEndTurn)
        {
            foreach (var npc in CurrentPoolNPCs)
            {
                npc.EndTurn();
            }

            StartCoroutine(DoStartPlayerTurn());
        }
    }

    #region #MOLUS

    /// <summary>
    /// Scans slots from 0 and returns the first empty one, or -1 when every slot holds a molus; for
    /// slots [A, null, B] it returns 1.
    /// </summary>
    private int GetFirstUnusedInventorySlotIndex()
    {
        for (int i = 0; i < NbInventorySlotsInLevel; i++)
        {
            if (_activableMoluses[i] == null)
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Places a picked-up molus in the first free slot and shows its button with its remaining
    /// activations; with no free slot it only warns at the hero's position and plays an error
    /// sound, and the molus is not stored.
    /// </summary>
    private void AddMolusToInventory(PoolObjectController molus)
    {
        int molusIndex = GetFirstUnusedInventorySlotIndex();
        if (molusIndex < 0)
        {
            _gameView.DisplayBagIsFullWarning(HeroController.SpritesTransform.position);
            DebugHelper.Log("Bag is full");
            _soundManager.PlayErrorSound(1.75f);
        }
        else
        {
            _activableMoluses[molusIndex] = molus;
            _gamePage.AddMolusButton(molusIndex, molus.MolusSprite, molus.MolusBehaviour.NumberOfActivation);
        }
    }
    /// <summary>
    /// Spends one activation of the selected molus; the index is copied first because
    /// StopSelectingMolus resets it to -1. With 1 activation left the slot and its button are
    /// cleared; with 3 left the count drops to 2 and the button shows 2.
    /// </summary>
    private void ConsumeSelectedMolus()
    {
        int selectedMolusIndex = _selectedMolusIndex;
        StopSelectingMolus();

        PoolObjectController molus = _activableMoluses[selectedMolusIndex];
        int newNbApplyLeft = molus.MolusBehaviour.NumberOfActivation - 1;

        if (newNbApplyLeft <= 0)
        {
            _gamePage.RemoveMolusButtonAtIndex(selectedMolusIndex);
            _activableMoluses[selectedMolusIndex] = null;
        }
        else
        {
            molus.MolusBehaviour.NumberOfActivation--;
            _gamePage.UpdateMolusDisplay(selectedMolusIndex, newNbApplyLeft);
        }
    }
    /// <summary>
    /// The index is recorded before the highlight is awaited, so a second click on the same slot
    /// during the highlight already counts as a cancel.
    /// </summary>
    private IEnumerator DoWaitStartSelectingMolusAtIndex(int molusIndex)
    {
        _selectedMolusIndex = molusIndex;
        yield return StartCoroutine(_gamePage.DoWaitHighlightMolusButtonAtIndex(_selectedMolusIndex));
    }
    private void StopSelectingMolus()
    {
        _gamePage.StopHighlightMolusButtons();
        StopHighlightTargetableArea();
        _selectedMolusIndex = -1;
    }
    /// <summary>
    /// Manual use from the inventory: selects and highlights the slot, then, if the molus can be
    /// activated, spends an activation before running it, so the slot is already updated while the
    /// effect plays.
    /// </summary>
    private IEnumerator DoAttemptMolusManualActivation(int molusIndex)
    {
        yield return StartCoroutine(DoWaitStartSelectingMolusAtIndex(molusIndex));

        // After selecting molus check if it can still be activated before attempting manual activation
        PoolObjectController molus = _activableMoluses[molusIndex];
        bool couldActivate = molus.MolusBehaviour.CanBeActivated();
        if (couldActivate)
        {
            ConsumeSelectedMolus();

            yield return StartCoroutine(DoWaitHeroActivateMolus(molus, false));

            // After a manual use the hero may have no move left this turn; then the skip coroutine
            // ends the turn and the page is not told the molus was consumed.
            Coroutine<bool> skipPlayerTurn = this.StartCoroutine<bool>(DoSkipPlayerTurnIfCannotMove());
            yield return skipPlayerTurn.coroutine;

            if (!skipPlayerTurn.Value)
            {
                _gamePage.OnMolusConsumed();
            }
        }
        else
        {
            // A molus that cannot be activated is only deselected; no activation is spent.
            CancelMolusManualActivation();
        }
    }
    /// <summary>
    /// Called either :
    /// - When the selected molus cannot be activated
    /// - From menu or keyboard when clicked twice on molus
    /// </summary>
    private void CancelMolusManualActivation()
    {
        StopSelectingMolus();
        _gamePage.OnMolusDeselected();
    }

    #endregion

    #endregion
    #region Methods - Skills

    /// <summary>
    /// Called by Game Page, as OnClick event of Arrows
    /// </summary>
    public void AttemptHeroDirection(DirectionEnum direction)
    {
        // The move runs as a coroutine so it can wait for move animations and molus effects step
        // by step.
        StartCoroutine(DoAttemptMoveHero(direction));
    }

    /// <summary>
    /// Called by Game page, OnClick event of a Molus (inventory)
    /// </summary>
    public void AttemptMolusManualActivation(int molusIndex)
    {
        if (molusIndex > _activableMoluses.Length)
        {
            throw new Exception("AttemptMolusActivation(" + molusIndex + ") : list contains " + _activableMoluses.Length + " moluses");   
        }

        // Clicking the selected slot again cancels; any other slot starts an activation attempt.
        if (_selectedMolusIndex != molusIndex)
        {
            StartCoroutine(DoAttemptMolusManualActivation(molusIndex));
        }
        else
        {
            CancelMolusManualActivation();
        }
    }

    #region IA

    /// <summary>
    /// Asks each participant's AI for its target coordinates and facing at this move index and
    /// stores them on the controller; only those whose prediction succeeded are returned, so the
    /// crash checks ignore the rest.
    /// </summary>
    private List<IMoveableAIController> SetForseenCoordsAndDirection(int currentMove, List<IMoveableAIController> moveableControllers)
    {
        List<IMoveableAIController> forseeingControllers = new List<IMoveableAIController>();
        foreach (IMoveableAIController moveableController in moveableControllers)
        {
            TileCoordinates forseenCoordinates = null;
            DirectionEnum forseenDirection = DirectionEnum.None;

            bool forseeingSucceeded = moveableController.MoveableAIBehaviour.GetForseenCoordinatesAndDirection(currentMove, this, out forseenCoordinates, out forseenDirection);
            if (forseeingSucceeded)
            {
                moveableController.UpdateForseenCoordinatesAndDirection(forseenCoordinates, forseenDirection);
                forseeingControllers.Add(moveableController);
            }
        }
        return forseeingControllers;
    }
    /// <summary>
    /// Marks frontal crashes on foreseen moves in three rounds, each dropping its marked
    /// controllers before the next: pairs of moving objects, or pairs of threatening NPCs, that
    /// swap places are both marked to bounce back and be destroyed; then NPCs swapping with a
    /// moving object bounce back and wait; then non-threatening NPCs swapping with a threatening
    /// NPC bounce back and wait.
    /// </summary>
    private void SetForseenBounceBack(List<IMoveableAIController> forseeingControllers)
    {
        // Two moveables head at each other when each one's current tiles meet the other's foreseen
        // tiles, as in a swap: A at (2,3) going to (3,3) and B at (3,3) going to (2,3) match,
        // while B going on to (4,3) does not.
        Func<IMoveableAIController, IMoveableAIController, bool> moveablesAreHeadingEachOther = (moveable1, moveable2) =>
        {
            return GameDataHelper.ExistsAreaIntersection(moveable1.GetCurrentOccupiedTiles(), moveable2.GetForseenOccupiedTiles())
                && GameDataHelper.ExistsAreaIntersection(moveable2.GetCurrentOccupiedTiles(), moveable1.GetForseenOccupiedTiles());
        };

        // Moving Molus vs Moving Molus
        for (int i = 0; i < forseeingControllers.Count; i++)
        {
            if (forseeingControllers[i] is IMoveablePoolObjectController)
            {
                // Starting j at i + 1 checks each unordered pair once.
                for (int j = i + 1; j < forseeingControllers.Count; j++)
                {
                    if (forseeingControllers[j] is IMoveablePoolObjectController)
                    {
                        if (moveablesAreHeadingEachOther(forseeingControllers[i], forseeingControllers[j]))
                        {
                            forseeingControllers[i].ForseenBounceBackFromFrontalCrash = BounceBackTypeEnum.BounceBackAndGetDestroyed;
                            forseeingControllers[j].ForseenBounceBackFromFrontalCrash = BounceBackTypeEnum.BounceBackAndGetDestroyed;
                        }
                    }
                }
            }
            else if (forseeingControllers[i] is IMoveableNPCController && ((IMoveableNPCController)forseeingControllers[i]).IsThreateningCharacter)
            {
                for (int j = i + 1; j < forseeingControllers.Count; j++)
                {
                    if (forseeingControllers[j] is IMoveableNPCController && ((IMoveableNPCController)forseeingControllers[j]).IsThreateningCharacter)
                    {
                        if (moveablesAreHeadingEachOther(forseeingControllers[i], forseeingControllers[j]))
                        {
                            forseeingControllers[i].ForseenBounceBackFromFrontalCrash = BounceBackTypeEnum.BounceBackAndGetDestroyed;
                            forseeingControllers[j].ForseenBounceBackFromFrontalCrash = BounceBackTypeEnum.BounceBackAndGetDestroyed;
                        }
                    }
                }
            }
        }

        // Controllers destroyed by a crash take no part in the later rounds.
        forseeingControllers.RemoveAll(e => e.ForseenBounceBackFromFrontalCrash == BounceBackTypeEnum.BounceBackAndGetDestroyed);

        // Passive NPC vs Moving Molus
        foreach (IMoveableAIController forseeingController1 in forseeingControllers)
        {
            if (forseeingController1 is IMoveablePoolObjectController)
            {
                foreach (IMoveableAIController forseeingController2 in forseeingControllers)
                {
                    // Any NPC controller still in the list, threatening or not, is stopped here
                    // when it swaps with a moving object.
                    if (forseeingController2 is IMoveableNPCController)
                    {
                        if (moveablesAreHeadingEachOther(forseeingController1, forseeingController2))
                        {
                            forseeingController2.ForseenBounceBackFromFrontalCrash = BounceBackTypeEnum.BounceBackAndWait;
                        }
                    }
                }
            }
        }

        forseeingControllers.RemoveAll(e => e.ForseenBounceBackFromFrontalCrash == BounceBackTypeEnum.BounceBackAndWait);

        // Threatening NPC vs Passive NPC
        foreach (IMoveableAIController npc1 in forseeingControllers)
        {
            // Only NPCs still in the list are compared, so one already told to wait is not checked
            // again.
            if (npc1 is IMoveableNPCController && ((IMoveableNPCController)npc1).IsThreateningCharacter)
            {
                foreach (IMoveableAIController npc2 in forseeingControllers)
                {
                    if (npc2 is IMoveableNPCController && !((IMoveableNPCController)npc2).IsThreateningCharacter)
                    {
                        if (moveablesAreHeadingEachOther(npc1, npc2))
                        {
                            npc2.ForseenBounceBackFromFrontalCrash = BounceBackTypeEnum.BounceBackAndWait;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Spreads 2 to 4 non-threatening NPCs that will share a tile: each gets a scale offset for the
    /// group size, the most common foreseen facing becomes the leading direction, NPCs facing it
    /// form the forward group and the rest the backward group, and each gets forward, backward and
    /// sideways offsets plus a sorting order chosen by the group sizes.
    /// </summary>
    private void SetForseenRearrangeForTileMates(List<NPCController> npcsToRearrange)
    {
        DirectionEnum leadingDirection;

        // Uses the foreseen facing only for an NPC that has a prediction and no bounce back;
        // otherwise its current facing.
        Func<NPCController, DirectionEnum> GetForseenOrDefaultDirection = moveable =>
        {
            DirectionEnum result;
            if (moveable.HasMoveableAIBehaviour && moveable.ForseenCoordinates != null && moveable.ForseenBounceBackFromFrontalCrash == BounceBackTypeEnum.None)
            {
                result = moveable.ForseenDirection;
            }
            else
            {
                result = moveable.Item.Direction;
            }

            return result;
        };

        // Group sizes other than 2, 3 or 4 add nothing.
        Action<NPCController, int> ClampScale = (pcc, npcOnTileCount) =>
        {
            switch (npcOnTileCount)
            {
                case 4:
                    pcc.OffsetScaleRearrange += ScriptableObjectsManager.Settings.RearrangeOffsetScaleFor4;
                    break;
                case 3:
                    pcc.OffsetScaleRearrange += ScriptableObjectsManager.Settings.RearrangeOffsetScaleFor3;
                    break;
                case 2:
                    pcc.OffsetScaleRearrange += ScriptableObjectsManager.Settings.RearrangeOffsetScaleFor2;
                    break;
            }
        };

        // Offsets add to the values already on the controller, along the NPC's own facing: Up
        // raises Y, Down lowers Y, Right raises X and Left lowers X by the forward offset;
        // MoveBackward mirrors this with the backward offset.
        Action<NPCController> MoveForward = pcc =>
        {
            switch (GetForseenOrDefaultDirection(pcc))
            {
                case DirectionEnum.Up:
                    pcc.OffsetYRearrange += ScriptableObjectsManager.Settings.RearrangeOffsetForward;
                    break;
                case DirectionEnum.Down:
                    pcc.OffsetYRearrange -= ScriptableObjectsManager.Settings.RearrangeOffsetForward;
                    break;
                case DirectionEnum.Right:
                    pcc.OffsetXRearrange += ScriptableObjectsManager.Settings.RearrangeOffsetForward;
                    break;
                case DirectionEnum.Left:
                    pcc.OffsetXRearrange -= ScriptableObjectsManager.Settings.RearrangeOffsetForward;
                    break;
            }
        };
        Action<NPCController> MoveBackward = pcc =>
        {
            switch (GetForseenOrDefaultDirection(pcc))
            {
                case DirectionEnum.Up:
                    pcc.OffsetYRearrange -= ScriptableObjectsManager.Settings.RearrangeOffsetBackward;
                    break;
                case DirectionEnum.Down:
                    pcc.OffsetYRearrange += ScriptableObjectsManager.Settings.RearrangeOffsetBackward;
                    break;
                case DirectionEnum.Right:
                    pcc.OffsetXRearrange -= ScriptableObjectsManager.Settings.RearrangeOffsetBackward;
                    break;
                case DirectionEnum.Left:
                    pcc.OffsetXRearrange += ScriptableObjectsManager.Settings.RearrangeOffsetBackward;
                    break;
            }
        };
        // Sideways is relative to facing: with byRight true, facing Up adds the split offset to X,
        // Down subtracts it from X, Right subtracts it from Y and Left adds it to Y; byRight false
        // flips the sign.
        Action<NPCController, bool> MoveSide = (pcc, byRight) =>
        {
            float side = byRight ? ScriptableObjectsManager.Settings.RearrangeOffsetSplitTile : -ScriptableObjectsManager.Settings.RearrangeOffsetSplitTile;
            switch (GetForseenOrDefaultDirection(pcc))
            {
                case DirectionEnum.Up:
                    pcc.OffsetXRearrange += side;
                    break;
                case DirectionEnum.Down:
                    pcc.OffsetXRearrange -= side;
                    break;
                case DirectionEnum.Right:
                    pcc.OffsetYRearrange -= side;
                    break;
                case DirectionEnum.Left:
                    pcc.OffsetYRearrange += side;
                    break;
            }
        };

        Action<NPCController, int> SetSortingOrder = (pcc, sortingOrder) =>
        {
            pcc.SortingOrderRearrange = sortingOrder;
        };

        // True only for Up and Right; the cases below use it to swap which list index takes the
        // byRight side.
        Func<DirectionEnum, bool> IsHorizontalLeadingDirection = (DirectionEnum direction) =>
        {
            return direction == DirectionEnum.Up || direction == DirectionEnum.Right;
        };

        foreach (NPCController npc in npcsToRearrange)
        {
            ClampScale(npc, npcsToRearrange.Count);
        }

        var npcToRearrangeAheadAndBehind = npcsToRearrange.Select(e => new { Controller = e, PredictedDirection = GetForseenOrDefaultDirection(e) });
        // Groups by foreseen facing and takes the largest group; OrderByDescending is stable, so
        // on a tie the facing seen first wins. For facings Up, Up, Left the leading direction is
        // Up with count 2.
        var leadingDirectionInfos = npcToRearrangeAheadAndBehind.GroupBy(e => e.PredictedDirection).Select(grp => new { Direction = grp.Key, Count = grp.Count() }).OrderByDescending(a => a.Count).First();

        // Three NPCs with three different facings: they are split by GameDataHelper.IsHorizontal,
        // the smaller class is taken by ascending count, and its first facing leads; two in one
        // class and one in the other makes the lone NPC's facing lead.
        if (npcsToRearrange.Count == 3 && leadingDirectionInfos.Count == 1)
        {
            var tilesPerLeadingDirection = npcToRearrangeAheadAndBehind
                .Select(f => new
                {
                    Controller = f.Controller,
                    PredictedDirection = f.PredictedDirection,
                    IsHorizontal = GameDataHelper.IsHorizontal(f.PredictedDirection),
                });
            var leadingIsHorizontal = tilesPerLeadingDirection.GroupBy(e => e.IsHorizontal)
                .Select(grp => new { LeadingType = grp.Key, Count = grp.Count() }).OrderBy(a => a.Count).First().LeadingType;
            leadingDirection = tilesPerLeadingDirection.First(e => e.IsHorizontal == leadingIsHorizontal).PredictedDirection;
        }
        else
        {
            leadingDirection = leadingDirectionInfos.Direction;
        }

        List<NPCController> forwardGroup = npcToRearrangeAheadAndBehind.Where(e => e.PredictedDirection == leadingDirection).Select(a => a.Controller).ToList();
        List<NPCController> backwardGroup = npcToRearrangeAheadAndBehind.Where(e => e.PredictedDirection != leadingDirection).Select(a => a.Controller).ToList();

        switch (forwardGroup.Count)
        {
            // All four face the same way: first in front, second and third to opposite sides,
            // fourth behind, with sorting orders 0, 1, 1 and 2.
            case 4:
                MoveForward(forwardGroup[0]);
                MoveSide(forwardGroup[IsHorizontalLeadingDirection(leadingDirection) ? 1 : 2], true);
                MoveSide(forwardGroup[IsHorizontalLeadingDirection(leadingDirection) ? 2 : 1], false);
                MoveBackward(forwardGroup[3]);
                SetSortingOrder(forwardGroup[0], 0);
                SetSortingOrder(forwardGroup[1], 1);
                SetSortingOrder(forwardGroup[2], 1);
                SetSortingOrder(forwardGroup[3], 2);
                break;
            case 3:
                // Three NPCs with the same facing: the first two move forward and to opposite
                // sides, the third backward.
                if (npcsToRearrange.Count == 3)
                {
                    MoveForward(forwardGroup[0]);
                    MoveSide(forwardGroup[IsHorizontalLeadingDirection(leadingDirection) ? 0 : 1], true);
                    MoveForward(forwardGroup[1]);
                    MoveSide(forwardGroup[IsHorizontalLeadingDirection(leadingDirection) ? 1 : 0], false);
                    MoveBackward(forwardGroup[2]);
                    SetSortingOrder(forwardGroup[0], 0);
                    SetSortingOrder(forwardGroup[1], 0);
                    SetSortingOrder(forwardGroup[2], 1);
                }
                else
                {
                    // Three of four share the leading facing and take front and sides; the fourth
                    // moves forward if it faces the reverse way, otherwise it steps to the side
                    // CompareDirection gives.
                    MoveForward(forwardGroup[0]);
                    MoveSide(forwardGroup[IsHorizontalLeadingDirection(leadingDirection) ? 1 : 2], true);
                    MoveSide(forwardGroup[IsHorizontalLeadingDirection(leadingDirection) ? 2 : 1], false);
                    DirectionEnum backwardDirection = GetForseenOrDefaultDirection(backwardGroup[0]);
                    DirectionComparisonEnum comparison = GameDataHelper.CompareDirection(backwardDirection, leadingDirection);
                    if (comparison == DirectionComparisonEnum.Reverse)
                    {
                        MoveForward(backwardGroup[0]);
                        SetSortingOrder(backwardGroup[0], 1);
                    }
                    else
                    {
                        MoveSide(backwardGroup[0], comparison == DirectionComparisonEnum.CounterClockWise);
                        SetSortingOrder(backwardGroup[0], 2);
                    }
                    SetSortingOrder(forwardGroup[0], 0);
                    SetSortingOrder(forwardGroup[1], 1);
                    SetSortingOrder(forwardGroup[2], 1);
                }
                break;
            // Two share the leading facing and always split to opposite sides; what the others do
            // depends on the group size.
            case 2:
                MoveSide(forwardGroup[IsHorizontalLeadingDirection(leadingDirection) ? 0 : 1], true);
                MoveSide(forwardGroup[IsHorizontalLeadingDirection(leadingDirection) ? 1 : 0], false);
                // With only two NPCs just the side split applies and no sorting order is set.
                if (npcsToRearrange.Count == 3)
                {
                    MoveForward(forwardGroup[0]);
                    MoveForward(forwardGroup[1]);
                    DirectionEnum backwardDirection = GetForseenOrDefaultDirection(backwardGroup[0]);
                    DirectionComparisonEnum comparison = GameDataHelper.CompareDirection(backwardDirection, leadingDirection);
                    if (comparison == DirectionComparisonEnum.Reverse)
                    {
                        MoveForward(backwardGroup[0]);
                    }
                    else
                    {
                        MoveSide(backwardGroup[0], comparison == DirectionComparisonEnum.CounterClockWise);
                        SetSortingOrder(forwardGroup[0], 0);
                        SetSortingOrder(forwardGroup[1], 0);
                        SetSortingOrder(backwardGroup[0], 1);
                    }
                }
                else if (npcsToRearrange.Count == 4)
                {
                    DirectionEnum backwardDirection1 = GetForseenOrDefaultDirection(backwardGroup[0]);
                    DirectionEnum backwardDirection2 = GetForseenOrDefaultDirection(backwardGroup[1]);
                    DirectionComparisonEnum betweenComparison = GameDataHelper.CompareDirection(backwardDirection1, backwardDirection2);
                    DirectionComparisonEnum leadingComparison = GameDataHelper.CompareDirection(backwardDirection1, leadingDirection);
                    // Both backward NPCs share one facing: they split to the sides too, and when
                    // that facing is the reverse of the leading one all four also move forward.
                    if (betweenComparison == DirectionComparisonEnum.Same)
                    {
                        MoveSide(backwardGroup[IsHorizontalLeadingDirection(leadingDirection) ? 0 : 1], true);
                        MoveSide(backwardGroup[IsHorizontalLeadingDirection(leadingDirection) ? 1 : 0], false);

                        if (leadingComparison == DirectionComparisonEnum.Reverse)
                        {
                            MoveForward(forwardGroup[0]);
                            MoveForward(forwardGroup[1]);
                            MoveForward(backwardGroup[0]);
                            MoveForward(backwardGroup[1]);
                        }
                    }
                    else
                    {
                        MoveForward(forwardGroup[0]);
                        MoveForward(forwardGroup[1]);
                        MoveForward(backwardGroup[0]);
                        MoveForward(backwardGroup[1]);
                        if (betweenComparison == DirectionComparisonEnum.Reverse)
                        {
                            MoveSide(backwardGroup[0], leadingComparison == DirectionComparisonEnum.CounterClockWise);
                            MoveSide(backwardGroup[1], leadingComparison != DirectionComparisonEnum.CounterClockWise);
                            SetSortingOrder(forwardGroup[0], 0);
                            SetSortingOrder(forwardGroup[1], 0);
                            SetSortingOrder(backwardGroup[0], 1);
                            SetSortingOrder(backwardGroup[1], 1);
                        }
                        else
                        {
                            // Both backward NPCs step to one side, taken from the first backward
                            // facing unless that one is the reverse of the leading facing, in
                            // which case from the second.
                            DirectionEnum backwardDirection = (leadingComparison == DirectionComparisonEnum.Reverse ? backwardDirection2 : backwardDirection1);
                            DirectionComparisonEnum comparison2 = GameDataHelper.CompareDirection(backwardDirection, leadingDirection);
                            MoveSide(backwardGroup[0], comparison2 == DirectionComparisonEnum.CounterClockWise);
                            MoveSide(backwardGroup[1], comparison2 == DirectionComparisonEnum.CounterClockWise);
                            SetSortingOrder(forwardGroup[0], 0);
                            SetSortingOrder(forwardGroup[1], 0);
                            SetSortingOrder(backwardGroup[leadingComparison == DirectionComparisonEnum.Reverse ? 1 : 0], 1);
                            SetSortingOrder(backwardGroup[leadingComparison == DirectionComparisonEnum.Reverse ? 0 : 1], 2);
                        }
                    }
                }
                break;
            case 1:
                // Two NPCs with different facings: reversed facings both step to their own right;
                // otherwise the leader moves forward and the other steps to the side
                // CompareDirection gives.
                if (npcsToRearrange.Count == 2)
                {
                    DirectionEnum backwardDirection = GetForseenOrDefaultDirection(backwardGroup[0]);
                    DirectionComparisonEnum comparison = GameDataHelper.CompareDirection(backwardDirection, leadingDirection);
                    if (comparison == DirectionComparisonEnum.Reverse)
                    {
                        MoveSide(forwardGroup[0], true);
                        MoveSide(backwardGroup[0], true);
                    }
                    else
                    {
                        MoveForward(forwardGroup[0]);
                        MoveSide(backwardGroup[0], comparison == DirectionComparisonEnum.CounterClockWise);
                        SetSortingOrder(forwardGroup[0], 0);
                        SetSortingOrder(backwardGroup[0], 1);
                    }
                }
                else if (npcsToRearrange.Count == 3)
                {
                    // Three NPCs that all face differently, the only way the leading count is 1:
                    // all move forward and the two backward ones step to opposite sides.
                    MoveForward(forwardGroup[0]);
                    MoveForward(backwardGroup[0]);
                    MoveForward(backwardGroup[1]);
                    DirectionEnum backwardDirection = GetForseenOrDefaultDirection(backwardGroup[0]);
                    DirectionComparisonEnum comparison = GameDataHelper.CompareDirection(backwardDirection, leadingDirection);
                    MoveSide(backwardGroup[0], comparison == DirectionComparisonEnum.CounterClockWise);
                    MoveSide(backwardGroup[1], comparison != DirectionComparisonEnum.CounterClockWise);
                    SetSortingOrder(forwardGroup[0], 0);
                    SetSortingOrder(backwardGroup[0], 1);
                    SetSortingOrder(backwardGroup[1], 1);
                }
                else if (npcsToRearrange.Count == 4)
                {
                    // Four different facings: every NPC moves forward and to its own right, and
                    // because both offsets follow each NPC's facing they end up apart.
                    MoveForward(forwardGroup[0]);
                    MoveSide(forwardGroup[0], true);
                    MoveForward(backwardGroup[0]);
                    MoveSide(backwardGroup[0], true);
                    MoveForward(backwardGroup[1]);
                    MoveSide(backwardGroup[1], true);
                    MoveForward(backwardGroup[2]);
                    MoveSide(backwardGroup[2], true);
                }
                break;
        }
    }
    /// <summary>
    /// For each moving non-threatening NPC, looks at the tile it will end on; the first NPC seen on
    /// a tile groups everyone foreseen there, and the group is rearranged only if it has 2 to 4
    /// NPCs and no threatening one. The first foreseen tile is the key, so each tile is handled
    /// once.
    /// </summary>
    private void SetForseenRearrange()
    {
        List<TileCoordinates> rearrangedTiles = new List<TileCoordinates>();
        foreach (var npc in CurrentPoolNPCs)
        {
            if (npc.HasMoveableAIBehaviour && !npc.IsThreateningCharacter)
            {
                List<TileCoordinates> npcTiles = npc.GetForseenOccupiedTiles();
                if (!rearrangedTiles.Contains(npcTiles[0]))
                {
                    List<NPCController> npcWithTile = GetForseenNPCsOnTiles(npcTiles);
                    // Tiles with a threatening NPC are left to ForseeNPCsToDrown, and those with 5
                    // or more NPCs to DrownOverCrowdedTiles.
                    if (npcWithTile.Count(e => e.IsThreateningCharacter) == 0 && npcWithTile.Count > 1 && npcWithTile.Count < 5)
                    {
                        SetForseenRearrangeForTileMates(npcWithTile);
                    }
                    rearrangedTiles.Add(npcTiles[0]);
                }
            }
        }
    }
    /// <summary>
    /// Forsee which NPCs will drown on water-to-water move
    /// </summary>
    private List<NPCController> ForseeNPCsToDrown(out List<PoolObjectController> collateralFloatingObjectsToDestroy)
    {
        // For each threatening NPC, gathers every NPC foreseen on its tiles, itself included.
        // Normally only the others there are listed. When it bounces back to be destroyed, or
        // shares the tile with another threatening NPC, every NPC there is listed, itself too, and
        // the objects foreseen there become collateral; threatening T1 and T2 foreseen on (5,5)
        // with passive P list T1, T2 and P.
        List<NPCController> npcsToDrown = new List<NPCController>();
        collateralFloatingObjectsToDestroy = new List<PoolObjectController>();

        foreach (var npc in CurrentPoolNPCs)
        {
            if (npc.IsThreateningCharacter)
            {
                bool npcWillDrown = true;

                List<TileCoordinates> npcTiles = npc.GetForseenOccupiedTiles();
                List<NPCController> npcWithTile = GetForseenNPCsOnTiles(npcTiles);

                if (npc.HasMoveableAIBehaviour && npc.ForseenBounceBackFromFrontalCrash == BounceBackTypeEnum.BounceBackAndGetDestroyed)
                {
                    npcWillDrown = false;
                }
                else if (npcWithTile.Count(e => e.IsThreateningCharacter) > 1)
                {
                    npcWillDrown = false;
                }
                else
                {
                    foreach (NPCController npcOnTile in npcWithTile)
                    {
                        if (npcOnTile != npc && !npcsToDrown.Contains(npcOnTile))
                        {
                            npcsToDrown.Add(npcOnTile);
                        }
                    }
                }

                if (!npcWillDrown)
                {
                    foreach (NPCController npcOnTile in npcWithTile)
                    {
                        if (!npcsToDrown.Contains(npcOnTile))
                        {
                            npcsToDrown.Add(npcOnTile);
                        }
                    }
                    // Collateral objects are gathered only in the branch where every NPC on the
                    // tile is listed.
                    List<PoolObjectController> floatingObjectsWithTile = GetForseenFloatingObjectsOnTiles(npcTiles);
                    foreach (PoolObjectController floatingObjectController in floatingObjectsWithTile)
                    {
                        if (!collateralFloatingObjectsToDestroy.Contains(floatingObjectController))
                        {
                            collateralFloatingObjectsToDestroy.Add(floatingObjectController);
                        }
                    }
                }
            }
        }

        return npcsToDrown;
    }
    /// <summary>
    /// Drowns every NPC standing on a tile shared by more than four NPCs
    /// </summary>
    private void DrownOverCrowdedTiles()
    {
        // Collects, once each, the current first tile of every moving non-threatening NPC, then
        // drowns all NPCs on any of those tiles holding more than four; five NPCs on (1,1) all
        // drown, while four stay.
        List<TileCoordinates> overCrowdedTilesToVerify = new List<TileCoordinates>();
        foreach (var npc in CurrentPoolNPCs)
        {
            if (npc.HasMoveableAIBehaviour && !npc.IsThreateningCharacter)
            {
                List<TileCoordinates> npcTiles = npc.GetCurrentOccupiedTiles();
                if (!overCrowdedTilesToVerify.Contains(npcTiles[0]))
                {
                    overCrowdedTilesToVerify.Add(npcTiles[0]);
                }
            }
        }

        foreach (TileCoordinates overCrowdedTile in overCrowdedTilesToVerify)
        {
            List<NPCController> npcWithTile = GetNPCsOnTiles(new List<TileCoordinates> { overCrowdedTile });
            if (npcWithTile.Count > 4)
            {
                foreach (NPCController npcWithTileController in npcWithTile)
                {
                    StartCoroutine(_gameView.DoAnimationDrown(npcWithTileController.Item));
                    Level.GetPool(CurrentPoolId).Characters.Remove(npcWithTileController.Item);
                    CurrentPoolNPCs.Remove(npcWithTileController);
                    DebugHelper.Log(npcWithTileController.name + " has been removed (over-crowded)");
                    DestroyImmediate(npcWithTileController.gameObject);
                }
            }
        }
    }

    #endregion

    #region Hero

    /// <summary>
    /// Moves the hero step by step in the chosen direction, one pass per move index the hero can
    /// still use: each pass tries a portal exit, validates the next position against pool edges and
    /// line items, moves, then resolves NPCs, objects and portals on the new tiles. Any path that
    /// ends the turn early sets moveWillAbruptlyEndTurn; otherwise the hero ends its turn and the
    /// computer turn starts.
    /// </summary>
    private IEnumerator DoAttemptMoveHero(DirectionEnum direction)
    {
        foreach (PortalController portal in PortalControllers)
        {
            portal.StopHighlight();
        }
        // A move off a portal first sends the camera back to the settings the view saved.
        if (_isHeroOnPortal)
        {
            StartCoroutine(_gameView.DoWaitMoveCameraBackToSavedSettings(2.0f));
            _isHeroOnPortal = false;
        }

        bool moveWillAbruptlyEndTurn = false;

        int currentMove = 1;
        while (!moveWillAbruptlyEndTurn && HeroController.CanMove(currentMove))
        {
            List<TileCoordinates> occupiedTiles = HeroController.GetCurrentOccupiedTiles();

            // Test for Portal escaping direction
            List<PortalController> portalControllers = GetPortalsOnTiles(occupiedTiles);
            // Standing on a portal whose escape direction equals the input takes the portal
            // instead of moving; portals come ordered by destination id per tile, and the first
            // match wins.
            foreach (PortalController portalController in portalControllers)
            {
                if (portalController.GetEscapingDirection() == direction)
                {
                    moveWillAbruptlyEndTurn = true;
                    StartCoroutine(DoTakePortal(portalController));
                    break;
                }
            }

            if (!moveWillAbruptlyEndTurn)
            {
                // Avoid Line overlap when moving. Avoid moving side and behind line parts on turning.
                List<TileCoordinates> forbiddenLineTiles = new List<TileCoordinates>();
                // Collects the tiles of every Line item under the hero and then drops the hero's
                // own tiles, so only the parts of those lines beside or behind the hero block the
                // next position.
                List<TiledItem> lines = GetCurrentPoolItemsOnTilesFromModel(occupiedTiles, EntityTypeEnum.Line);
                foreach (TiledItem line in lines)
                {
                    forbiddenLineTiles.AddRange(line.GetOccupiedTiles());
                }
                forbiddenLineTiles.RemoveAll(t => occupiedTiles.Contains(t));
                bool existsAlternative = false;
                bool canMoveInNextDirection = true;
                // The first try asks for the normal target; existsAlternative tells whether
                // another target can be asked for.
                TileCoordinates nextCoordinates = HeroController.MoveBehaviour.GetForseenCoordinatesWhenMovingInDirection(currentMove, direction, out existsAlternative, forceAlternative: false);
                List<TileCoordinates> nextTiles = HeroController.GetOccupiedTilesAtCoordAndDirection(nextCoordinates, direction);
                // Tests the candidate and, while it fails and an alternative exists, retries with
                // forceAlternative; it stops at the first valid candidate or when no alternative
                // is left.
                while (true)
                {
                    // Cannot move outside of pool
                    if (IsOutOfCurrentPoolFromModel(nextTiles))
                    {
                        canMoveInNextDirection = false;
                    }

                    if (canMoveInNextDirection)
                    {
                        // Cannot move on line tiles
                        if (nextTiles.Any(t => forbiddenLineTiles.Contains(t)))
                        {
                            canMoveInNextDirection = false;
                        }
                        else
                        {
                            // GetCurrentPoolItemsOnTilesFromModel lists an item once per checked
                            // tile it covers, so a count above 1 means one line item would lie
                            // under two hero tiles; a 2-tile hero landing on one line gets a count
                            // of 2 and the move is refused.
                            var resultLines = GetCurrentPoolItemsOnTilesFromModel(nextTiles, EntityTypeEnum.Line).GroupBy(a => a).Select(b => b.Count());
                            if (resultLines.Any(e => e > 1))
                            {
                                canMoveInNextDirection = false;
                            }
                        }
                    }

                    if (!canMoveInNextDirection && existsAlternative)
                    {
                        canMoveInNextDirection = true;
                        nextCoordinates = HeroController.MoveBehaviour.GetForseenCoordinatesWhenMovingInDirection(currentMove, direction, out existsAlternative, forceAlternative: true);
                        nextTiles = HeroController.GetOccupiedTilesAtCoordAndDirection(nextCoordinates, direction);
                    }
                    else
                    {
                        break;
                    }
                }

                if (!canMoveInNextDirection)
                {
                    // A refusal on the first step ends the attempt with no computer turn, and the
                    // page is told the input was refused; on a later step only an error sound
                    // plays and the loop goes on to the next move index.
                    if (currentMove == 1)
                    {
                        moveWillAbruptlyEndTurn = true;
                        _gamePage.OnDirectionInputRefused();
                    }
                    else
                    {
                        SoundManager.PlayErrorSound(1.5f);
                    }
                }
                else
                {
                    _gamePage.OnDirectionInputAccepted();

                    // Stores the accepted target and direction on the hero, then waits for its
                    // move behaviour to play the step.
                    HeroController.UpdateForseenCoordinatesAndDirection(nextCoordinates, direction);

                    yield return StartCoroutine(HeroController.MoveBehaviour.DoWaitMove(_gameView));

                    // An NPC on the hero's new tiles, read from the model, loses the game at once.
                    if (ExistsNPCsOnTilesFromModel(HeroController.GetCurrentOccupiedTiles()))
                    {
                        moveWillAbruptlyEndTurn = true;
                        StartCoroutine(DoLose());
                    }
                    else
                    {
                        // Resting objects under the hero are depopped as hero encounters: a manual
                        // molus goes to the inventory, any other molus is activated on the hero
                        // and awaited; moving objects are handled after them and hand their molus
                        // to the hero.
                        List<PoolObjectController> poolObjects = GetFloatingObjectsOnTiles(HeroController.GetCurrentOccupiedTiles());
                        List<PoolObjectController> moveablePoolObjects = new List<PoolObjectController>();
                        foreach (PoolObjectController poolObject in poolObjects)
                        {
                            if (poolObject.HasMoveableAIBehaviour)
                            {
                                moveablePoolObjects.Add(poolObject);
                            }
                            else
                            {
                                StartCoroutine(DoWaitDepopPoolObject(poolObject, PoolObjectDepopTypeEnum.EncounterHero));

                                if (poolObject.HasMolusBehaviour)
                                {
                                    // #MOLUS
                                    if (poolObject.MolusBehaviour.ActivationTrigger == MolusActivationTriggerEnum.ByPlayerManualActivation)
                                    {
                                        AddMolusToInventory(poolObject);
                                    }
                                    else
                                    {
                                        yield return StartCoroutine(DoWaitHeroActivateMolus(poolObject, true));
                                    }
                                }
                            }
                        }

                        foreach (PoolObjectController movingMolus in moveablePoolObjects)
                        {
                            StartCoroutine(DoWaitDepopPoolObject(movingMolus, PoolObjectDepopTypeEnum.EncounterHero));
                            
                            yield return StartCoroutine(HeroController.DoWaitReceiveMolus(movingMolus.MolusBehaviour, true));
                        }

                        // End move

                        HeroController.EndMove();

                        // Portals

                        PortalController firstPortalController = null;
                        // Every portal under the hero is highlighted and the camera zooms on the
                        // water tile of the first one found; _isHeroOnPortal makes the next move
                        // undo that zoom.
                        List<PortalController> portalsOnNextCoordinates = GetPortalsOnTiles(HeroController.GetCurrentOccupiedTiles());
                        foreach (PortalController portal in portalsOnNextCoordinates)
                        {
                            portal.StartHighlight();
                            if (firstPortalController == null)
                            {
                                firstPortalController = portal;
                            }
                        }

                        if (firstPortalController != null)
                        {
                            Vector3 pos = GameDataHelper.GetPositionFromTileCoordinates(firstPortalController.GetWaterTile());
                            StartCoroutine(_gameView.DoWaitZoomCameraTo(pos, posLerpPercent: 0.3f, zoomPercent: 0.95f, duration: 2.0f));
                            _isHeroOnPortal = true;
                        }
                    }
                }
            }

            currentMove++;
        }

        // Reached when every move index is used up, including passes that ended with a later-step
        // refusal.
        if (!moveWillAbruptlyEndTurn)
        {
            HeroController.EndTurn();
            StartCoroutine(DoStartComputerTurn());
        }
    }

    #endregion

    #region PoolObject

    /// <summary>
    /// Removes a pool object from play and animates it. The model and live-list removals run before
    /// the first yield, so they take effect as soon as StartCoroutine returns, which the turn code
    /// relies on when it depops inside loops. Encounter types keep the GameObject; Dump and
    /// SelfRequest destroy it after the animation.
    /// </summary>
    private IEnumerator DoWaitDepopPoolObject(PoolObjectController poolObjectController, PoolObjectDepopTypeEnum depopType)
    {
        poolObjectController.RaiseOnDepop(depopType);

        Level.GetPool(CurrentPoolId).Items.Remove(poolObjectController.Item);
        CurrentPoolFloatingObjects.Remove(poolObjectController);

        switch (depopType)
        {
            case PoolObjectDepopTypeEnum.EncounterNPC:
                yield return StartCoroutine(poolObjectController.PopBehaviour.DoWaitAnimationEncounterCharacter(_gameView));
                break;
            case PoolObjectDepopTypeEnum.EncounterHero:
                // Only hero encounters count as pick-ups for PickUp objectives and indicators.
                _pickedUpPoolObjects.Add(poolObjectController.Item);
                CheckForObjectiveIndicatorAnimation(PoolObjectUsageForObjectiveCheckEnum.PickUp, poolObjectController.Item);
                yield return StartCoroutine(poolObjectController.PopBehaviour.DoWaitAnimationEncounterCharacter(_gameView));
                break;
            case PoolObjectDepopTypeEnum.Dump:
                yield return StartCoroutine(poolObjectController.PopBehaviour.DoWaitAnimationDump(_gameView));
                DestroyImmediate(poolObjectController.gameObject);
                break;
            case PoolObjectDepopTypeEnum.SelfRequest:
                yield return StartCoroutine(poolObjectController.PopBehaviour.DoWaitAnimationSelfRemoval(_gameView));
                DestroyImmediate(poolObjectController.gameObject);
                break;
            default:
                throw new Exception("DoWaitDepopPoolObject : unknown depop type");
        }
    }

    /// <summary>
    /// Activates a molus for the hero: a throw molus drops any active hero effect, shows the molus
    /// on the hero badge with -1 as its turn count and waits for the player to pick a target,
    /// counting as used only if it reached an NPC. Any other molus applies to the hero and always
    /// counts as used.
    /// </summary>
    private IEnumerator DoWaitHeroActivateMolus(PoolObjectController molus, bool heroIsMoving)
    {
        bool hasReallyUsedMolus = false;

        switch (molus.MolusBehaviour.HeroSpecificActivationMode)
        {
            case HeroSpecificMolusActivationModeEnum.ThrowOnTargets:
                HeroController.ForceRemoveActiveMolusEffect(true);

                _gamePage.SetEffectiveMolusOnHero(molus.MolusSprite, -1);
                _gamePage.StartHighlightEffectiveMolusOnHero();

                // The target cursor starts on the hero's own tile.
                SelectMolusTargetTile(_heroController.CurrentCoordinates);
                Coroutine<bool> hasApply = this.StartCoroutine<bool>(DoWaitHeroActivateAndApplyMolusOnTargets(molus));
                yield return hasApply.coroutine;
                hasReallyUsedMolus = hasApply.Value;

                _gamePage.StopHighlightEffectiveMolusOnHero();
                _gamePage.HideEffectiveMolusOnHero(true);
                break;
            case HeroSpecificMolusActivationModeEnum.None:
            default:
                yield return StartCoroutine(HeroController.DoWaitReceiveMolus(molus.MolusBehaviour, heroIsMoving));
                hasReallyUsedMolus = true;
                break;
        }

        // Use and DontUse objectives read this list, so each molus is added once.
        if (hasReallyUsedMolus && !_usedMoluses.Contains(molus))
        {
            _usedMoluses.Add(molus);
        }
        // Objective indicators react to the outcome: Used for a real use, NotUsed otherwise.
        CheckForObjectiveIndicatorAnimation(hasReallyUsedMolus ? PoolObjectUsageForObjectiveCheckEnum.Used : PoolObjectUsageForObjectiveCheckEnum.NotUsed, molus.Item);
    }
    /// <summary>
    /// Highlights the targetable area, asks the page for a target and polls every frame until one
    /// is reported. A target outside the highlighted area is still thrown at but with no NPC list,
    /// so the final yield, true only when NPCs were hit, is false.
    /// </summary>
    private IEnumerator DoWaitHeroActivateAndApplyMolusOnTargets(PoolObjectController molus)
    {
        StartHighlightTargetableArea(molus.MolusBehaviour);
        _gamePage.OnPlayerAttemptTargetSelection();

        while (_gamePage.LastTargetInputCoords.IsEmpty)
        {
            yield return null;
        }
        HideMolusTargetTile();

        TileCoordinates coords = _gamePage.LastTargetInputCoords.Value;
        List<NPCController> npcs = new List<NPCController>();

        // A null target, or one outside the stored area, targets no NPC.
        if (coords != null && _selectedMolusTargetableArea != null && _selectedMolusTargetableArea.Contains(coords))
        {
            npcs = GetTargetableNPCsOnTiles(molus.MolusBehaviour, new List<TileCoordinates> { coords });
        }

        yield return StartCoroutine(molus.MolusBehaviour.DoWaitThrowAndApplyMolusOnTargets(coords, npcs, false, _gameView));

        StopHighlightTargetableArea();

        bool hasApplied = npcs.Count > 0;

        yield return hasApplied;
    }

    #endregion

    #region Target Selection

    /// <summary>
    /// Only without a touch screen: marks as selectable the current pool's water tile whose
    /// coordinates equal coords and clears the flag on every other one; HideMolusTargetTile reuses
    /// it with null coords.
    /// </summary>
    public void SelectMolusTargetTile(TileCoordinates coords)
    {
        if (!TouchHelper.IsTouchScreen)
        {
            List<WaterController> waterControllers = GetWaterControllersFromPool(CurrentPoolId);
            if (waterControllers != null)
            {
                foreach (var waterController in waterControllers)
                {
                    waterController.SetSelectable(waterController.Item.Coordinates == coords);
                }
            }
        }
    }
    public void HideMolusTargetTile()
    {
        SelectMolusTargetTile(null);
    }

    #endregion

    #region #MOLUS

    /// <summary>
    /// Stores the molus's targetable area around the hero's position and facing, highlights the
    /// targetable NPCs on it and turns on highlight and colliders of its water tiles;
    /// StopHighlightTargetableArea undoes this from the stored area.
    /// </summary>
    private void StartHighlightTargetableArea(MolusBaseBehaviour molusBehaviour)
    {
        _selectedMolusTargetableArea = molusBehaviour.GetTargetableArea(HeroController.CurrentCoordinates, HeroController.CurrentDirection);
        if (_selectedMolusTargetableArea != null)
        {
            List<NPCController> npcWithTile = GetTargetableNPCsOnTiles(molusBehaviour, _selectedMolusTargetableArea);
            foreach (var npcController in npcWithTile)
            {
                npcController.StartHighlight();
            }
            List<WaterController> waterControllers = GetCurrentPoolWatersOnTiles(_selectedMolusTargetableArea);
            foreach (var waterController in waterControllers)
            {
                waterController.StartHighlight();
                waterController.SetCollidersEnablement(true);
            }
        }
    }
    private void StopHighlightTargetableArea()
    {
        if (_selectedMolusTargetableArea != null)
        {
            // Every NPC on the area is unhighlighted, not only the targetable ones, so no
            // highlight is left behind.
            List<NPCController> npcWithTile = GetNPCsOnTiles(_selectedMolusTargetableArea);
            foreach (var npcController in npcWithTile)
            {
                npcController.StopHighlight();
            }
            List<WaterController> waterControllers = GetCurrentPoolWatersOnTiles(_selectedMolusTargetableArea);
            foreach (var waterController in waterControllers)
            {
                waterController.StopHighlight();
                waterController.SetCollidersEnablement(false);
            }
            // Clearing keeps the list object, so a later stop loops over nothing.
            _selectedMolusTargetableArea.Clear();
        }
    }

    /// <summary>
    /// The hero's effect events keep the page badge in step: sprite and remaining turns on setup,
    /// hidden on removal, new count on change.
    /// </summary>
    private void HeroController_OnMolusEffectAppliedEvent(object sender, EventArgs args)
    {
        _gamePage.SetEffectiveMolusOnHero(HeroController.ActiveMolusSprite, HeroController.ActiveMolusEffect.LastForXRemainingTurns);
    }
    private void HeroController_OnMolusEffectRemovedEvent(object sender, EventArgs args)
    {
        _gamePage.HideEffectiveMolusOnHero(true);
    }
    private void HeroController_OnMolusEffectLastForXTurnsChangedEvent(object sender, EventArgs e)
    {
        _gamePage.UpdateEffectiveMolusOnHeroBadge(HeroController.ActiveMolusEffect.LastForXRemainingTurns);
    }

    #endregion

    #endregion 
    #region Methods - Objectives

    /// <summary>
    /// Do not call it before the user has won
    /// </summary>
    private void UpdateLevelResult()
    {
        // Reads or creates the stored result of this level, re-evaluates each objective not yet
        // fulfilled, snapshots the old values for HasObjectiveResultChanged, unlocks the next
        // level number of the same chapter when it has a stored result, and saves.
        UserLevelResult levelResult = UserDataManager.GetLevelResult(Level.Chapter, Level.Number);

        if (levelResult == null)
        {
            levelResult = new UserLevelResult(Level.Chapter, Level.Number, false, Level.Objectives);
            UserDataManager.AddUserLevelResults(levelResult);
        }

        if (Level.Objectives != null)
        {
            // An empty result starts with every objective and its snapshot set to NotFulfil.
            if (levelResult.ObjectivesFulfilment == null || levelResult.ObjectivesFulfilment.Length == 0)
            {
                levelResult.ObjectivesFulfilment = new ObjectiveResultEnum[Level.Objectives.Count];
                _previousObjectiveResults = new ObjectiveResultEnum[Level.Objectives.Count];
                for (int i = 0; i < Level.Objectives.Count; i++)
                {
                    levelResult.ObjectivesFulfilment[i] = ObjectiveResultEnum.NotFulfil;
                    _previousObjectiveResults[i] = ObjectiveResultEnum.NotFulfil;
                }
            }

            for (int i = 0; i < Level.Objectives.Count; i++)
            {
                // Allocated here when the stored array already existed and the branch above was
                // skipped.
                if (_previousObjectiveResults == null)
                {
                    _previousObjectiveResults = new ObjectiveResultEnum[Level.Objectives.Count];
                }
                _previousObjectiveResults[i] = levelResult.ObjectivesFulfilment[i];

                // A Fulfil result is never re-evaluated, so an objective met in an earlier win
                // stays met.
                if (Level.Objectives[i] != null && levelResult.ObjectivesFulfilment[i] != ObjectiveResultEnum.Fulfil)
                {
                    levelResult.ObjectivesFulfilment[i] = GetFulfilObjective(i);
                }
            }
        }

        // Only the next level number in the same chapter is unlocked, and only when a stored
        // result already exists for it.
        int nextLevel = Level.Number + 1;
        UserLevelResult nextLevelResult = UserDataManager.GetLevelResult(Level.Chapter, nextLevel);
        if (nextLevelResult != null)
        {
            nextLevelResult.IsLocked = false;
        }

        UserDataManager.SaveUserData();
    }

    /// <summary>
    /// Counts objectives up to the first null entry: for [A, B, null, D] it returns 2, so D is
    /// never counted; a null list gives 0.
    /// </summary>
    public int NbObjectivesInLevel
    {
        get
        {
            if (Level.Objectives != null)
            {
                for (int i = 0; i < Level.Objectives.Count; i++)
                {
                    if (Level.Objectives[i] == null)
                    {
                        return i;
                    }
                }
                return Level.Objectives.Count;
            }
            return 0;
        }
    }
    public int NbInventorySlotsInLevel
    {
        get
        {
            return Level.NbInventorySlots;
        }
    }

    /// <summary>
    /// True when the objective at index changed in the last UpdateLevelResult; false with no stored
    /// result, no snapshot, or an index past either array.
    /// </summary>
    public bool HasObjectiveResultChanged(int index)
    {
        UserLevelResult levelResult = UserDataManager.GetLevelResult(Level.Chapter, Level.Number);
        if (levelResult != null)
        {
            if (_previousObjectiveResults != null && _previousObjectiveResults.Length > index && levelResult.ObjectivesFulfilment.Length > index)
            {
                return _previousObjectiveResults[index] != levelResult.ObjectivesFulfilment[index];
            }
        }
        return false;
    }

    /// <summary>
    /// Matches by prefab name, not by instance, so any object built from the same prefab satisfies
    /// an objective entry.
    /// </summary>
    private bool DoesPoolObjectContainedIn(PoolObject poolObject, List<PoolObject> list)
    {
        foreach (var item in list)
            if (item.Entity.Prefab.name == poolObject.Entity.Prefab.name)
                return true;

        return false;
    }
    /// <summary>
    /// Evaluates one objective against this session's data: PickUp needs every listed object among
    /// picked-up ones, Use needs every listed molus among used ones, DontUse needs none of them
    /// used. Matching is by prefab name, and an objective with no object list throws.
    /// </summary>
    private ObjectiveResultEnum GetFulfilObjective(int index)
    {
        ObjectiveResultEnum result = ObjectiveResultEnum.NotFulfil;
        Objective objective = Level.Objectives[index];
        if (objective != null)
        {
            switch (objective.Type)
            {
                case ObjectiveTypeEnum.PickUp:
                    if (objective.PoolObjects != null)
                    {
                        if (_pickedUpPoolObjects != null && _pickedUpPoolObjects.Count > 0)
                        {
                            bool fulfil = true;
                            foreach (var poolObject in objective.PoolObjects)
                            {
                                if (!DoesPoolObjectContainedIn(poolObject, _pickedUpPoolObjects))
                                {
                                    fulfil = false;
                                    break;
                                }
                            }
                            result = fulfil ? ObjectiveResultEnum.Fulfil : ObjectiveResultEnum.NotFulfil;
                        }
                        else
                        {
                            result = ObjectiveResultEnum.NotFulfil;
                        }                        
                    }
                    else
                    {
                        throw new Exception("Pickup objective without items");
                    }
                    break;
                case ObjectiveTypeEnum.Use:
                    if (objective.PoolObjects != null)
                    {
                        if (_usedMoluses != null && _usedMoluses.Count > 0)
                        {
                            bool fulfil = true;
                            foreach (var poolObject in objective.PoolObjects)
                            {
                                bool found = false;
                                foreach (var molus in _usedMoluses)
                                {
                                    if (molus.Item.Entity.Prefab.name == poolObject.Entity.Prefab.name)
                                    {
                                        found = true;
                                        break;
                                    }
                                }

                                if (!found)
                                {
                                    fulfil = false;
                                    break;
                                }
                            }
                            result = fulfil ? ObjectiveResultEnum.Fulfil : ObjectiveResultEnum.NotFulfil;
                        }
                        else
                        {
                            result = ObjectiveResultEnum.NotFulfil;
                        }
                    }
                    else
                    {
                        throw new Exception("Use objective without items");
                    }
                    break;
                case ObjectiveTypeEnum.DontUse:
                    if (objective.PoolObjects != null)
                    {
                        if (_usedMoluses != null && _usedMoluses.Count > 0)
                        {
                            bool fulfil = true;
                            foreach (var poolObject in objective.PoolObjects)
                            {
                                bool found = false;
                                foreach (var molus in _usedMoluses)
                                {
                                    if (molus.Item.Entity.Prefab.name == poolObject.Entity.Prefab.name)
                                    {
                                        found = true;
                                        break;
                                    }
                                }

                                if (found)
                                {
                                    fulfil = false;
                                    break;
                                }
                            }
                            result = fulfil ? ObjectiveResultEnum.Fulfil : ObjectiveResultEnum.NotFulfil;
                        }
                        else
                        {
                            // With nothing used at all, a DontUse objective is fulfilled.
                            result = ObjectiveResultEnum.Fulfil;
                        }
                    }
                    else
                    {
                        throw new Exception("DontUse objective without items");
                    }
                    break;
                default:
                    throw new Exception("HasFulfilObjective : objective type unknown");
            }
        }
        return result;
    }
    // #MOLUS
    private void CheckForObjectiveIndicatorAnimation(PoolObjectUsageForObjectiveCheckEnum usage, PoolObject poolObject)
    {
        // Sorts the objectives that are not fulfilled yet and list this object: a pick-up for
        // PickUp, a use for Use or a non-use for DontUse is a go, a use for DontUse a no-go. The
        // page animates them only when at least one list exists; an empty category stays null.
        List<int> indexesGo = null; List<int> indexesNoGo = null;

        for (int i = 0; i < NbObjectivesInLevel; i++)
        {
            Objective objective = Level.Objectives[i];
            // Indexes the current level's stored fulfilment array, which SetupLevel grew to
            // NbObjectivesInLevel entries.
            bool isObjectiveFulfilled = UserDataManager.GetCurrentLevelResult().ObjectivesFulfilment[i] == ObjectiveResultEnum.Fulfil;
            bool objectivesContainsPoolObject = DoesPoolObjectContainedIn(poolObject, objective.PoolObjects);
            
            if (!isObjectiveFulfilled && objectivesContainsPoolObject)
            {
                var case1 = objective.Type == ObjectiveTypeEnum.PickUp && usage == PoolObjectUsageForObjectiveCheckEnum.PickUp;
                var case2 = objective.Type == ObjectiveTypeEnum.Use && usage == PoolObjectUsageForObjectiveCheckEnum.Used;
                var case3 = objective.Type == ObjectiveTypeEnum.DontUse && usage == PoolObjectUsageForObjectiveCheckEnum.NotUsed;

                var isGo = case1 || case2 || case3;

                var case4 = objective.Type == ObjectiveTypeEnum.DontUse && usage == PoolObjectUsageForObjectiveCheckEnum.Used;

                var isNoGo = case4;

                if (isGo)
                {
                    if (indexesGo == null)
                    {
                        indexesGo = new List<int>();
                    }
                    indexesGo.Add(i);
                }
                else if (isNoGo)
                {
                    if (indexesNoGo == null)
                    {
                        indexesNoGo = new List<int>();
                    }
                    indexesNoGo.Add(i);
                }
            }
        }
        
        if ((indexesGo != null) || (indexesNoGo != null))
        {
            _gamePage.AnimateObjectiveIndicators(indexesGo, indexesNoGo);
        }
    }

    #endregion
    #region Methods - Game Data Helpers

    /// <summary>
    /// Scans the current pool's model items per tile and appends the matches, so an item covering
    /// two checked tiles appears twice, which the hero's line check counts on. Only Object, Corner
    /// and Line can be asked for; other types throw.
    /// </summary>
    public List<TiledItem> GetCurrentPoolItemsOnTilesFromModel(List<TileCoordinates> areaToCheck, EntityTypeEnum itemTypeToFind)
    {
        List<TiledItem> result = new List<TiledItem>();

        switch (itemTypeToFind)
        {
            case EntityTypeEnum.Object:
            case EntityTypeEnum.Corner:
            case EntityTypeEnum.Line:
                foreach (TileCoordinates tileCoord in areaToCheck)
                {
                    var resultItemsModel = Level.GetPool(CurrentPoolId).Items.Where(i => i.Entity.EntityType == itemTypeToFind && i.GetOccupiedTiles().Contains(tileCoord));
                    if (resultItemsModel != null && resultItemsModel.Count() > 0)
                    {
                        result.AddRange(resultItemsModel);
                    }
                }
                break;
            default:
                throw new Exception("GetCurrentPoolItemsOnTiles won't return any value on type : " + itemTypeToFind.ToString());
        }
        return result;
    }
    /// <summary>
    /// True as soon as one tile lies outside the level grid or has no water in the current pool.
    /// </summary>
    public bool IsOutOfCurrentPoolFromModel(List<TileCoordinates> areaToCheck)
    {
        bool result = false;

        foreach (TileCoordinates t in areaToCheck)
        {
            if (t.x < 0 || t.x >= Level.Width || t.y < 0 || t.y >= Level.Height || Level.GetPool(CurrentPoolId).Water[t.x, t.y] == null)
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns whether a ground exists on the tile, with its type; outside the grid or with no
    /// ground it returns false and groundType stays RaisedGround.
    /// </summary>
    public bool TileHasGroundType(TileCoordinates tileCoord, out GroundTypeEnum groundType)
    {
        bool result = false;
        groundType = GroundTypeEnum.RaisedGround;

        if (tileCoord.x >= 0 && tileCoord.x < Level.Width && tileCoord.y >= 0 && tileCoord.y < Level.Height)
        {
            Ground ground = Level.Grounds[tileCoord.x, tileCoord.y];
            if (ground != null)
            {
                result = true;
                groundType = ground.GroundType;
            }
        }

        return result;
    }
    /// <summary>
    /// Checks the current pool's model characters rather than the controllers, and stops at the
    /// first tile holding one.
    /// </summary>
    public bool ExistsNPCsOnTilesFromModel(List<TileCoordinates> areaToCheck)
    {
        bool result = false;

        foreach (TileCoordinates t in areaToCheck)
        {
            result = Level.GetPool(CurrentPoolId).Characters.Exists(i => i.GetOccupiedTiles().Contains(t));

            if (result)
            {
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Per tile, portals are ordered by destination id and appended; a portal covering several
    /// checked tiles appears once per tile.
    /// </summary>
    public List<PortalController> GetPortalsOnTiles(List<TileCoordinates> areaToCheck)
    {
        List<PortalController> result = new List<PortalController>();

        foreach (TileCoordinates tileCoord in areaToCheck)
        {
            var resultItems = PortalControllers.Where(p => p.GetCurrentOccupiedTiles().Contains(tileCoord)).OrderBy(p => p.Item.DestinationId);
            if (resultItems != null && resultItems.Count() > 0)
            {
                result.AddRange(resultItems);
            }
        }

        return result;
    }
    /// <summary>
    /// Same per-tile append, so an object covering several checked tiles appears more than once.
    /// </summary>
    public List<PoolObjectController> GetFloatingObjectsOnTiles(List<TileCoordinates> areaToCheck)
    {
        List<PoolObjectController> result = new List<PoolObjectController>();

        foreach (TileCoordinates tileCoord in areaToCheck)
        {
            var resultItems = CurrentPoolFloatingObjects.Where(e => e.GetCurrentOccupiedTiles().Contains(tileCoord));
            if (resultItems != null && resultItems.Count() > 0)
            {
                result.AddRange(resultItems);
            }
        }

        return result;
    }
    public List<NPCController> GetNPCsOnTiles(List<TileCoordinates> areaToCheck)
    {
        List<NPCController> result = new List<NPCController>();

        foreach (TileCoordinates tileCoord in areaToCheck)
        {
            var resultItems = CurrentPoolNPCs.Where(pcc => pcc.GetCurrentOccupiedTiles().Contains(tileCoord));
            if (resultItems != null && resultItems.Count() > 0)
            {
                result.AddRange(resultItems);
            }
        }

        return result;
    }
    /// <summary>
    /// Same per-tile search, keeping only NPCs the molus behaviour can target.
    /// </summary>
    public List<NPCController> GetTargetableNPCsOnTiles(MolusBaseBehaviour molusBehaviour, List<TileCoordinates> areaToCheck)
    {
        List<NPCController> result = new List<NPCController>();

        foreach (TileCoordinates tileCoord in areaToCheck)
        {
            var resultItems = CurrentPoolNPCs.Where(pcc => pcc.GetCurrentOccupiedTiles().Contains(tileCoord) && molusBehaviour.CanTarget(pcc));
            if (resultItems != null && resultItems.Count() > 0)
            {
                result.AddRange(resultItems);
            }
        }

        return result;
    }
    /// <summary>
    /// Coordinates outside the grid are skipped rather than indexed, as are cells with no water.
    /// </summary>
    public List<WaterController> GetCurrentPoolWatersOnTiles(List<TileCoordinates> areaToCheck)
    {
        List<WaterController> result = new List<WaterController>();

        foreach (TileCoordinates coords in areaToCheck)
        {
            if (coords.x >= 0 && coords.y >= 0 && Level.Width > coords.x && Level.Height > coords.y)
            {
                WaterController waterController = WaterControllers[CurrentPoolId][coords.x, coords.y];
                if (waterController != null)
                {
                    result.Add(waterController);
                }
            }
        }

        return result;
    }
    /// <summary>
    /// Every water controller of the given pool, or an empty list before a level is loaded.
    /// </summary>
    public List<WaterController> GetWaterControllersFromPool(int poolId)
    {
        List<WaterController> result = new List<WaterController>();

        if (Level != null)
        {
            for (int x = 0; x < Level.Width; x++)
            {
                for (int y = 0; y < Level.Height; y++)
                {
                    WaterController waterController = WaterControllers[poolId][x, y];
                    if (waterController != null)
                    {
                        result.Add(waterController);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Both return the live lists of the current pool; removing through them changes NPCControllers
    /// and FloatingObjectControllers.
    /// </summary>
    private List<NPCController> CurrentPoolNPCs { get { return NPCControllers[CurrentPoolId]; } }
    private List<PoolObjectController> CurrentPoolFloatingObjects { get { return FloatingObjectControllers[CurrentPoolId]; } }

    /// <summary>
    /// An object counts as static unless it carries a molus that triggers on any character; returns
    /// true at the first tile holding one.
    /// </summary>
    public bool ExistsStaticPoolObjectsOnTiles(List<TileCoordinates> areaToCheck)
    {
        bool result = false;

        foreach (TileCoordinates t in areaToCheck)
        {
            result = CurrentPoolFloatingObjects.Exists(e => (e.HasMolusBehaviour == false || e.MolusBehaviour.ActivationTrigger != MolusActivationTriggerEnum.OnEncounterAnyCharacter) && e.GetCurrentOccupiedTiles().Contains(t));

            if (result)
            {
                break;
            }
        }

        return result;
    }
    /// <summary>
    /// NPCs without moveable AI are the static ones here.
    /// </summary>
    public bool ExistsStaticNPCsOnTiles(List<TileCoordinates> areaToCheck)
    {
        bool result = false;

        foreach (TileCoordinates t in areaToCheck)
        {
            result = CurrentPoolNPCs.Exists(e => e.HasMoveableAIBehaviour == false && e.GetCurrentOccupiedTiles().Contains(t));

            if (result)
            {
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Matches NPCs whose foreseen tiles meet the area, each once, in list order; the object
    /// variant below works the same way.
    /// </summary>
    private List<NPCController> GetForseenNPCsOnTiles(List<TileCoordinates> areaToCheck)
    {
        List<NPCController> result = new List<NPCController>();
        foreach (var npc in CurrentPoolNPCs)
        {
            if (GameDataHelper.ExistsAreaIntersection(areaToCheck, npc.GetForseenOccupiedTiles()))
            {
                if (!result.Contains(npc))
                {
                    result.Add(npc);
                }
            }
        }
        return result;
    }
    private List<PoolObjectController> GetForseenFloatingObjectsOnTiles(List<TileCoordinates> areaToCheck)
    {
        List<PoolObjectController> result = new List<PoolObjectController>();
        foreach (var obj in CurrentPoolFloatingObjects)
        {
            if (GameDataHelper.ExistsAreaIntersection(areaToCheck, obj.GetForseenOccupiedTiles()))
            {
                if (!result.Contains(obj))
                {
                    result.Add(obj);
                }
            }
        }
        return result;
    }

    #endregion
    #region Methods - Crash

    /// <summary>
    /// Static, so the saved copy outlives this component and is shared by every GameManager
    /// instance.
    /// </summary>
    private static GameObject _savedPoolLayerGO = null;

    /// <summary>
    /// Clones the view's pool layer as an inactive, hidden backup named SAVED, replacing the
    /// reference to any earlier backup.
    /// </summary>
    public void SaveState()
    {
        _savedPoolLayerGO = GameObject.Instantiate(_gameView.PoolLayer);
        _savedPoolLayerGO.SetActive(false);
        _savedPoolLayerGO.name = "SAVED";
        _savedPoolLayerGO.SetLayer(ScriptableObjectsManager.Settings.HiddenLayerName);
        DebugHelper.Log("Saved");
    }
    /// <summary>
    /// Swaps the current pool layer for a fresh copy of the backup under the same parent and points
    /// the view at it; the backup itself stays stored, so a restore can be repeated.
    /// </summary>
    public void RestoreState()
    {
        if (_savedPoolLayerGO != null)
        {
            Transform parentTransform = _gameView.PoolLayer.transform.parent;
            GameObject.DestroyImmediate(_gameView.PoolLayer);

            GameObject restoreGO = GameObject.Instantiate(_savedPoolLayerGO, parentTransform);
            restoreGO.name = "RESTORED";
            _gameView.PoolLayer = restoreGO;
            restoreGO.SetActive(true);
            // The restored copy moves from the hidden layer to Unity's built-in layer 0.
            restoreGO.SetLayer(LayerMask.LayerToName(0));

            DebugHelper.Log("Restored");
        }
        else
        {
            DebugHelper.Log("Nothing to restore");
        }
    }

    #endregion
}
