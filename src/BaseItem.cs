/*
 * Holds the rendering data shared by level items: the prefab Entity, the sprite name and the
 * sorting order.
 */
using UnityEngine;

public abstract class BaseItem {
	public string SpriteName;
	public int SortingOrder;

	#region CONSTRUCTORS

	public BaseItem() {
	}

	public BaseItem(Entity entity, string spriteName, int sortingOrder) {
		Entity = entity;
		SpriteName = spriteName;
		SortingOrder = sortingOrder;
	}

	/// <summary>
	/// The copy shares the same Entity reference as the source item.
	/// </summary>
	protected BaseItem(BaseItem copyItem) {
		Entity = copyItem.Entity;
		SpriteName = copyItem.SpriteName;
		SortingOrder = copyItem.SortingOrder;
	}

	#endregion CONSTRUCTORS

	#region PROPERTIES

	public Entity Entity { get; set; }

	#endregion
}
