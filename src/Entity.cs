/*
 * Pairs a prefab with its entity type. ToString returns the prefab's name, or "(null)" when no
 * prefab is assigned.
 */
using UnityEngine;

// @details Contains reference to a prefab in the game.
[System.Serializable]
public class Entity {
	public GameObject Prefab;
	public EntityTypeEnum EntityType;

	// Entity constructor
	public Entity(GameObject prefab, EntityTypeEnum entityType) {
		Prefab = prefab;
		EntityType = entityType;
	}

	// Override ToString method
	public override string ToString() {
		return Prefab != null ? Prefab.name : "(null)";
	}
}
