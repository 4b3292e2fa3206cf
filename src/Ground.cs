/// <summary>
/// A tile item with a ground type, which is RaisedGround when none is given.
/// </summary>
public class Ground : TiledItem {
	public GroundTypeEnum GroundType;

	public Ground(TiledItem tiledItem) : this(GroundTypeEnum.RaisedGround, tiledItem) {}

	public Ground(GroundTypeEnum groundType, TiledItem tiledItem) : base(tiledItem) {
		GroundType = groundType;
	}
}
