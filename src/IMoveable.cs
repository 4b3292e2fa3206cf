/*
 * Read-only movement state: completed moves, current direction and coordinates, and the occupied
 * tiles now or at any given position and direction.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IMoveable
{
    int NbCompletedMoves { get; }

    DirectionEnum CurrentDirection { get; }

    TileCoordinates CurrentCoordinates { get; }

    List<TileCoordinates> GetCurrentOccupiedTiles();

    List<TileCoordinates> GetOccupiedTilesAtCoordAndDirection(TileCoordinates someCoordinates, DirectionEnum someDirection);
}
