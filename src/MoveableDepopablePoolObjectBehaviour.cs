/// <summary>
/// Pool object that requests a depop at EndMove once its completed moves reach DepopAfterXMoves.
/// </summary>
public class MoveableDepopablePoolObjectBehaviour : MoveablePoolObjectBehaviour
{
    public ushort DepopAfterXMoves = 1;

    public override void EndMove()
    {
        if (MoveableController.NbCompletedMoves >= DepopAfterXMoves)
        {
            MoveableController.IsRequestingDepop = true;
        }

        base.EndMove();
    }
}
