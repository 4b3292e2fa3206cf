/// <summary>
/// Narrows AI controllers to NPCs, adding whether the NPC threatens characters.
/// </summary>
public interface IMoveableNPCController : IMoveableAIController
{
    bool IsThreateningCharacter { get; }
}
