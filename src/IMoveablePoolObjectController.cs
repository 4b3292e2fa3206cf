/// <summary>
/// One interface for both IMoveableAIController and IMoveable; it adds no members.
/// </summary>
public interface IMoveablePoolObjectController : IMoveableAIController, IMoveable
{
}
