/// <summary>
/// Four scene layers; GameView.GetLayerTransform maps each one to its layer object.
/// </summary>
public enum PoolLayerEnum
{
    Water,
    Level,
    Pool,
    PickedUpObjects
}
