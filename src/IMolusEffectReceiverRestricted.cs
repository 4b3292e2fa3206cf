/*
 * Receiver contract exposing prefab, moves per turn and visual behaviour; allows prefab swaps,
 * optionally at new coordinates and direction, plus a write-only skip-countdown flag.
 */
using UnityEngine;

public interface IMolusEffectReceiverRestricted
{
    int NbMovesPerTurn { get; }
    void UpdatePrefab(GameObject prefab);
    
    void UpdatePrefabAtNewCoordinatesAndDirection(GameObject prefab, TileCoordinates coordinates, DirectionEnum direction);
    
    GameObject Prefab { get; }

    AbstractMolusEffectReceiverBaseVisualBehaviour MolusEffectReceiverVisualBehaviour { get; }
    
    bool DoNotCountDownNextTurnFromSkipXTurnsMolusOffset { set; }
}
