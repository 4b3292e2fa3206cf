/*
 * Adds AI state to moveable controllers: foreseen bounce-back from frontal crashes, an optional AI
 * behaviour, a move-completion flag and foreseen occupied tiles.
 */
using System.Collections.Generic;

public interface IMoveableAIController : IMoveableController
{
    BounceBackTypeEnum ForseenBounceBackFromFrontalCrash { get; set; }

    AbstractMoveableAIBaseBehaviour MoveableAIBehaviour { get; }

    bool HasMoveableAIBehaviour { get; }
    
    bool WillCompleteMove { get; set; }

    List<TileCoordinates> GetForseenOccupiedTiles();
}
