/*
 * An item placed by free position, scale, rotation and flips rather than on the tile grid. Its
 * sorting order starts at zero.
 */
using UnityEngine;

public class FreeItem : BaseItem {
	public Vector3 Position;
	public Vector3 Scale;
	public float RotationAngle;
	public bool IsFlippedX;
	public bool IsFlippedY;

	public FreeItem(Entity entity, string spriteName, Vector3 position, Vector3 scale, float rotationAngle, bool isFlippedX, bool isFlippedY) : base(entity, spriteName, 0) {
		Position = position;
		Scale = scale;
		RotationAngle = rotationAngle;
		IsFlippedX = isFlippedX;
		IsFlippedY = isFlippedY;
	}
}
