/*
 * Decides, before an AI-driven moveable moves, which tile and facing it will take and whether it
 * moves at all. GetForseenCoordinatesAndDirection starts from the direction given by the optional
 * path finder, or the current heading, and bends it around any corner under the entity. It then
 * checks the target tiles against pool bounds, ground type, lines, static NPCs and static floating
 * objects. For each obstacle kind, Force lets the move through, AttemptNewDirection asks the path
 * finder for another direction and loops, and any other value blocks the move.
 * CheckRulesConsistency rejects configurations the path finder cannot serve.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[DisallowMultipleComponent] 
public abstract class AbstractMoveableAIBaseBehaviour : AbstractMoveableBaseBehaviour
{
    [Header("Pool Awareness")]
    public bool IsPoolAware = true;

    [ConditionalHide(false, ConditionalSourceField = "IsPoolAware", ConditionalSourceField2 = "IgnoreGroundType", HideInInspector = true)]
    [SerializeField] protected PathFindingOnObstacleEnum _onOutOfPool = PathFindingOnObstacleEnum.Stop;
    [ConditionalHide("IsPoolAware", HideInInspector = true)]
    [SerializeField] protected bool IgnoreGroundType = true;
    [ConditionalHide("IgnoreGroundType", Inverse = true, HideInInspector = true)]
    [SerializeField] protected PathFindingOnObstacleEnum _onRaisedGround = PathFindingOnObstacleEnum.Stop;
    [ConditionalHide("IgnoreGroundType", Inverse = true, HideInInspector = true)]
    [SerializeField] protected PathFindingOnObstacleEnum _onWildWaterGround = PathFindingOnObstacleEnum.Stop;
    [ConditionalHide("IgnoreGroundType", Inverse = true, HideInInspector = true)]
    [SerializeField] protected PathFindingOnObstacleEnum _onWaterFloorGround = PathFindingOnObstacleEnum.Stop;
    [ConditionalHide("IsPoolAware", HideInInspector = true)]
    [SerializeField] protected PathFindingOnObstacleEnum _onLines = PathFindingOnObstacleEnum.Stop;
    [ConditionalHide("IsPoolAware", HideInInspector = true)]
    [SerializeField] protected PathFindingOnObstacleEnum _onStaticCharacters = PathFindingOnObstacleEnum.Force;
    [ConditionalHide("IsPoolAware", HideInInspector = true)]
    [SerializeField] protected PathFindingOnObstacleEnum _onStaticFloatingObjects = PathFindingOnObstacleEnum.Force;

    [ConditionalHide("IsPoolAware", HideInInspector = true)]
    [SerializeField] protected bool _ignoreCorners;

    public bool IgnoreCorners { get { return _ignoreCorners; } }

    public PathFindingOnObstacleEnum BehaviourOnOutOfPool { get { return _onOutOfPool; } }
    public PathFindingOnObstacleEnum BehaviourOnLines { get { return _onLines; } }
    public PathFindingOnObstacleEnum BehaviourOnStaticNPCs { get { return _onStaticCharacters; } }
    public PathFindingOnObstacleEnum BehaviourOnStaticFloatingObjects { get { return _onStaticFloatingObjects; } }

    protected override void CheckRulesConsistency()
    {
        base.CheckRulesConsistency();

        // AttemptNewDirection needs a path finder to supply the fallback direction. Ground-type
        // reactions count here only when IgnoreGroundType is false.
        if (IsPoolAware && _pathFindingBehaviour == null)
        {
            if (_onOutOfPool == PathFindingOnObstacleEnum.AttemptNewDirection
                || (!IgnoreGroundType && (_onRaisedGround == PathFindingOnObstacleEnum.AttemptNewDirection
                    || _onWildWaterGround == PathFindingOnObstacleEnum.AttemptNewDirection
                    || _onWaterFloorGround == PathFindingOnObstacleEnum.AttemptNewDirection))
                || _onLines == PathFindingOnObstacleEnum.AttemptNewDirection
                || _onStaticCharacters == PathFindingOnObstacleEnum.AttemptNewDirection
                || _onStaticFloatingObjects == PathFindingOnObstacleEnum.AttemptNewDirection)
            {
                throw new System.Exception("RULE CONSISTENCY VIOLATION : A MoveableBehaviour that have Pool Awareness must have a PathFinding Component to Attempt New Direction. Incriminated :" + gameObject.name);
            }
        }

        // With the diagonal path finder, IgnoreCorners must be true and lines must use Force. No
        // out-of-pool, line, NPC or floating-object reaction may be AttemptNewDirection;
        // ground-type reactions are not checked here.
        if (_pathFindingBehaviour != null
            && _pathFindingBehaviour is PathFinding1x1DiagonalBehaviour)
        {
            if (!IgnoreCorners)
            {
                throw new System.Exception("RULE CONSISTENCY VIOLATION : A MoveableBehaviour having a PathFinding1x1DiagonalBehaviour Component cannot react properly on corners (IgnoreCorners must be true). Incriminated :" + gameObject.name);
            }
            if (_onLines != PathFindingOnObstacleEnum.Force)
            {
                throw new System.Exception("RULE CONSISTENCY VIOLATION : A MoveableBehaviour having a PathFinding1x1DiagonalBehaviour Component cannot react properly on Line (_onLines behaviour must be egal to Force). Incriminated :" + gameObject.name);
            }
            if (_onOutOfPool == PathFindingOnObstacleEnum.AttemptNewDirection
                || _onLines == PathFindingOnObstacleEnum.AttemptNewDirection
                || _onStaticCharacters == PathFindingOnObstacleEnum.AttemptNewDirection
                || _onStaticFloatingObjects == PathFindingOnObstacleEnum.AttemptNewDirection)
            {
                throw new System.Exception("RULE CONSISTENCY VIOLATION : A MoveableBehaviour that AttemptNewDirection cannot have a PathFinding1x1DiagonalBehaviour Component. Incriminated :" + gameObject.name);
            }
        }
    }

    /// <summary>
    /// Returns whether the entity will move this step and sets the target it settled on. When
    /// blocked, the outputs hold the last candidate tried.
    /// </summary>
    public bool GetForseenCoordinatesAndDirection(int currentMove, GameManager gameManager, out TileCoordinates forseenCoordinates, out DirectionEnum forseenDirection)
    {
        if (IsPoolAware)
        {
            List<TileCoordinates> occupiedTiles = Moveable.GetCurrentOccupiedTiles();

            // Stays empty when IgnoreCorners is true, so the corner step inside the loop never
            // runs.
            List<TiledItem> poolItemsOnTiles = new List<TiledItem>();

            if (!IgnoreCorners)
            {
                poolItemsOnTiles = gameManager.GetCurrentPoolItemsOnTilesFromModel(occupiedTiles, EntityTypeEnum.Corner);
            }

            //Detection des Line
            List<TileCoordinates> forbiddenLineTiles = new List<TileCoordinates>();
            // Collects the tiles of every line touching the current position, minus the tiles
            // already occupied; a target on any of them is blocked below.
            if (BehaviourOnLines != PathFindingOnObstacleEnum.Force)
            {
                List<TiledItem> surfaceItemsMet = gameManager.GetCurrentPoolItemsOnTilesFromModel(occupiedTiles, EntityTypeEnum.Line);
                foreach (TiledItem surfaceItemMet in surfaceItemsMet)
                {
                    forbiddenLineTiles.AddRange(surfaceItemMet.GetOccupiedTiles());
                }
                forbiddenLineTiles.RemoveAll((TileCoordinates t) => { return occupiedTiles.Contains(t); });
            }

            // nextDirection is the raw candidate recorded in directionsTried, and forseenDirection
            // is the corner-adjusted one actually used for the target.
            DirectionEnum nextDirection = GetAutoNextDirection(currentMove);

            bool mustTryAnotherDirection = true;
            bool willMove = false;
            List<DirectionEnum> directionsTried = new List<DirectionEnum>();

            forseenDirection = DirectionEnum.None;
            forseenCoordinates = null;

            // Loops while the last pass asked for a retry and the path finder proposes a direction
            // not tried yet, so the number of distinct directions bounds the passes.
            while (mustTryAnotherDirection && !directionsTried.Contains(nextDirection))
            {
                // Each pass starts optimistic: any blocking check clears willMove, and only
                // AttemptNewDirection sets the retry flag.
                mustTryAnotherDirection = false;
                willMove = true;

                forseenDirection = nextDirection;
                if (!IgnoreCorners && poolItemsOnTiles.Count > 0)
                {
                    // Only the first corner item is considered. A candidate the same as the
                    // corner's direction is turned clockwise, and one that CompareDirection
                    // reports as CounterClockWise is turned counter-clockwise; any other candidate
                    // is kept.
                    DirectionEnum cornerDirection = GameDataHelper.GetCornerDirectionConsideringFlip(poolItemsOnTiles[0]);
                    DirectionComparisonEnum directionComparison = GameDataHelper.CompareDirection(cornerDirection, forseenDirection);
                    if (directionComparison == DirectionComparisonEnum.Same)
                    {
                        forseenDirection = GameDataHelper.TransformDirection(forseenDirection, DirectionComparisonEnum.ClockWise);
                    }
                    else if (directionComparison == DirectionComparisonEnum.CounterClockWise)
                    {
                        forseenDirection = GameDataHelper.TransformDirection(forseenDirection, DirectionComparisonEnum.CounterClockWise);
                    }
                }

                forseenCoordinates = GetAutoNextCoordinates(currentMove, forseenDirection);
                // A null target ends the loop with willMove false, because the retry flag stays
                // false and the direction is not recorded.
                if (forseenCoordinates == null)
                {
                    willMove = false;
                }
                else
                {
                    List<TileCoordinates> occupiedTilesWhenReachTarget = Moveable.GetOccupiedTilesAtCoordAndDirection(forseenCoordinates, forseenDirection);

                    //Sortie de la zone autorisée
                    if (gameManager.IsOutOfCurrentPoolFromModel(occupiedTilesWhenReachTarget))
                    {
                        // groundType stays Unknown when IgnoreGroundType is true, and that value
                        // reaches the subclass hooks.
                        GroundTypeEnum groundType = GroundTypeEnum.Unknown;
                        PathFindingOnObstacleEnum behaviourOnOutOfPool = BehaviourOnOutOfPool;
                        if (!IgnoreGroundType && gameManager.TileHasGroundType(occupiedTilesWhenReachTarget[0], out groundType))
                        {
                            switch (groundType)
                            {
                                case GroundTypeEnum.RaisedGround:
                                    behaviourOnOutOfPool = _onRaisedGround;
                                    break;
                                case GroundTypeEnum.WildWater:
                                    behaviourOnOutOfPool = _onWildWaterGround;
                                    break;
                                case GroundTypeEnum.WaterFloor:
                                    behaviourOnOutOfPool = _onWaterFloorGround;
                                    break;
                            }
                        }
                        if (behaviourOnOutOfPool != PathFindingOnObstacleEnum.Force)
                        {
                            // AttemptNewDirection fires neither hook. Stop-like values notify
                            // ForseeStopByOutOfPool, and Force lets the move continue while
                            // notifying ForseeForceOnOutOfPool.
                            if (behaviourOnOutOfPool == PathFindingOnObstacleEnum.AttemptNewDirection)
                            {
                                mustTryAnotherDirection = true;
                            }
                            else
                            {
                                ForseeStopByOutOfPool(groundType);
                            }
                            willMove = false;
                        }
                        else
                        {
                            ForseeForceOnOutOfPool(groundType);
                        }
                    }

                    //Presence de ligne 
                    if (BehaviourOnLines != PathFindingOnObstacleEnum.Force)
                    {
                        // Blocked if a target tile lies on a line already touching the entity, or
                        // if the same line item comes back more than once for the target tiles,
                        // which the GroupBy count detects.
                        if (occupiedTilesWhenReachTarget.Any(t => forbiddenLineTiles.Contains(t))
                            || gameManager.GetCurrentPoolItemsOnTilesFromModel(occupiedTilesWhenReachTarget, EntityTypeEnum.Line).GroupBy(line => line).Any(group => group.Count() > 1))
                        {
                            if (BehaviourOnLines == PathFindingOnObstacleEnum.AttemptNewDirection)
                            {
                                mustTryAnotherDirection = true;
                            }
                            willMove = false;
                        }
                    }

                    //Presence de PNJ statiques
                    if (BehaviourOnStaticNPCs != PathFindingOnObstacleEnum.Force && gameManager.ExistsStaticNPCsOnTiles(occupiedTilesWhenReachTarget))
                    {
                        // The checks are independent: several can block in one pass, and any
                        // AttemptNewDirection among them triggers a retry even if another reaction
                        // was Stop.
                        if (BehaviourOnStaticNPCs == PathFindingOnObstacleEnum.AttemptNewDirection)
                        {
                            mustTryAnotherDirection = true;
                        }
                        willMove = false;
                    }
                    //Presence d'obstacles statiques
                    if (BehaviourOnStaticFloatingObjects != PathFindingOnObstacleEnum.Force && gameManager.ExistsStaticPoolObjectsOnTiles(occupiedTilesWhenReachTarget))
                    {
                        if (BehaviourOnStaticFloatingObjects == PathFindingOnObstacleEnum.AttemptNewDirection)
                        {
                            mustTryAnotherDirection = true;
                        }
                        willMove = false;
                    }

                    // Records the raw candidate rather than the corner-adjusted one, so repeats
                    // are judged on what the path finder proposed.
                    directionsTried.Add(nextDirection);

                    if (mustTryAnotherDirection)
                    {
                        // Needs a path finder, which CheckRulesConsistency requires whenever pool
                        // awareness is on and a reaction is AttemptNewDirection.
                        nextDirection = GetAutoNextDirectionWhenFailedToMoveInDirection(currentMove, nextDirection);
                    }
                }
            }

            return willMove;
        }
        else
        {
            // Without pool awareness the move is never blocked, though the target can still be
            // null when the path finder offers no transformation.
            forseenDirection = GetAutoNextDirection(currentMove);
            forseenCoordinates = GetAutoNextCoordinates(currentMove, forseenDirection);

            return true;
        }
    }

    /// <summary>
    /// Subclass hooks called while foreseeing an out-of-pool target: the first for a stopping
    /// reaction, the second when the reaction is Force.
    /// </summary>
    protected abstract void ForseeStopByOutOfPool(GroundTypeEnum groundType);

    protected abstract void ForseeForceOnOutOfPool(GroundTypeEnum groundType);

    protected virtual DirectionEnum GetAutoNextDirection(int currentMove)
    {
        // Delegates to the path finder when present; otherwise keeps the current heading.
        if (_pathFindingBehaviour != null)
        {
            return _pathFindingBehaviour.GetAutoNextDirection(currentMove, Moveable.CurrentDirection);
        }
        return Moveable.CurrentDirection;
    }

    protected virtual TileCoordinates GetAutoNextCoordinates(int currentMove, DirectionEnum nextDirection)
    {
        if (nextDirection == DirectionEnum.None)
        {
            throw new System.Exception("GetNextCoordinatesWhenMovingInDirection cannot be called with DirectionEnum equal to None");
        }

        // With a path finder, the target is the current coordinates plus the relative offset it
        // returns, or null if it returns none. Without one, GameDataHelper transforms the current
        // coordinates in the given direction.
        if (_pathFindingBehaviour != null)
        {
            bool existsAlternative;
            TileCoordinates checkCoordinates = _pathFindingBehaviour.GetTransformationToGoToNextDirection(Moveable.CurrentDirection, nextDirection, out existsAlternative, false);

            if (checkCoordinates != null)
            {
                return Moveable.CurrentCoordinates + checkCoordinates;
            }
        }
        else
        {
            return GameDataHelper.TransformCoordinates(Moveable.CurrentCoordinates, nextDirection);
        }

        return null;
    }

    protected virtual DirectionEnum GetAutoNextDirectionWhenFailedToMoveInDirection(int currentMove, DirectionEnum failedDirection)
    {
        // Throws when pool awareness is off; otherwise it relies on a path finder being present.
        if (!IsPoolAware)
        {
            throw new System.Exception("GetAutoNextDirectionWhenFailedToMoveInDirection cannot be called when the Moveable behaviour is not aware of the Pool");
        }

        return _pathFindingBehaviour.GetAutoNextDirectionWhenFailedToMoveInDirection(currentMove, failedDirection);
    }
}
