/*
 * Controller contract for moving pieces: asks whether a given move index may proceed and ends
 * moves. It keeps foreseen coordinates and direction separate from the current ones, and can query
 * occupied tiles for any position.
 */
using System.Collections.Generic;

public interface IMoveableController
{
    bool CanMove(int currentMove);

    void EndMove();

    DirectionEnum ForseenDirection { get; }

    TileCoordinates ForseenCoordinates { get; }

    List<TileCoordinates> GetCurrentOccupiedTiles();

    List<TileCoordinates> GetOccupiedTilesAtCoordAndDirection(TileCoordinates someCoordinates, DirectionEnum someDirection);

    void UpdateForseenCoordinatesAndDirection(TileCoordinates forseenCoordinates, DirectionEnum forseenDirection);
}
