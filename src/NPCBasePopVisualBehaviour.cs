/// <summary>
/// Fades child sprites in and out around pooling, adding nothing of its own.
/// </summary>
public class NPCBasePopVisualBehaviour : AbstractBasePopVisualBehaviour {}
