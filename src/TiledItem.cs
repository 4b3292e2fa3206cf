/*
 * An item placed on the tile grid: Coordinates is the bottom-left tile of the area it covers,
 * Width x Height tiles when it faces Up or Down, Height x Width when it faces Left or Right.
 * IsFlipped mirrors its sprite horizontally.
 */
using System.Collections.Generic;

public class TiledItem : BaseItem {
	public TileCoordinates Coordinates;
	public DirectionEnum Direction;
	public int Width = 1;
	public int Height = 1;
	public bool IsFlipped;

	#region CONSTRUCTORS

	public TiledItem() {
	}

	public TiledItem(Entity entity, string spriteName, TileCoordinates coordinates, int width, int height, DirectionEnum direction, bool isFlipped) : base(entity, spriteName, 0) {
		Coordinates = coordinates;
		Width = width;
		Height = height;
		Direction = direction;
		IsFlipped = isFlipped;
	}

	/// <summary>
	/// The copy gets its own coordinates and shares the Entity of the source item.
	/// </summary>
	public TiledItem(TiledItem copyItem) : base(copyItem) {
		Coordinates = copyItem.Coordinates == null ? null : copyItem.Coordinates.Copy();
		Width = copyItem.Width;
		Height = copyItem.Height;
		Direction = copyItem.Direction;
		IsFlipped = copyItem.IsFlipped;
	}

	#endregion CONSTRUCTORS

	#region METHODS

	public List<TileCoordinates> GetOccupiedTiles() {
		return GameDataHelper.GetOccupiedTilesAtCoordAndDirection(Coordinates, Width, Height, Direction);
	}

	// Called with the size the prefab's TiledItemControllerSetup gives
	public void LoadTiledItemValues(int width, int height) {
		Width = width;
		Height = height;
	}

	#endregion METHODS
}
