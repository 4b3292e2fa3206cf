using System;

public class EntityParams {
    public EntityParams(EntityTypeEnum entityType, UnityEngine.GameObject go) {
        EntityType = entityType;
        GameObject = go;
    }
    public UnityEngine.GameObject GameObject { get; private set; }
    public EntityTypeEnum EntityType { get; private set; }
}

/// <summary>
/// Class representing the IsTMXMatchingPrefabOfTypeAttribute : providing the EntityTypeEnum corresponding to a prefab of this type
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class IsTMXMatchingPrefabOfTypeAttribute : Attribute {
	private EntityTypeEnum _entityType;

	public IsTMXMatchingPrefabOfTypeAttribute(EntityTypeEnum entityType) {
		_entityType = entityType;
	}

	public EntityTypeEnum EntityType {
		get { return _entityType; }
	}
}
