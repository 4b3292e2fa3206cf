/*
 * Inspector-set tile footprint of an item, one by one by default.
 */
using UnityEngine;

public class TiledItemControllerSetup : MonoBehaviour {

	// ---- TMX Properties ----
	[Header("Tiled Item Properties")]
	public int Width = 1;
	public int Height = 1;
}
