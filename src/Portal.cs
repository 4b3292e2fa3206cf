/// <summary>
/// A portal tile identified by its own id, the id of its pool and a destination id.
/// </summary>
public class Portal : TiledItem {
	public int PortalId;
	public int PoolId;
	public int DestinationId;

	#region CONSTRUCTORS

	public Portal() {}

	public Portal(int portalId, int poolId, int destinationId, TiledItem tiledItem) : base(tiledItem) {
		PortalId = portalId;
		PoolId = poolId;
		DestinationId = destinationId;
	}

	#endregion CONSTRUCTORS
}
