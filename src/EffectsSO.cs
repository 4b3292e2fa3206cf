using UnityEngine;

// This class is used to store all effects used in the game
[System.Serializable]
public class EffectsSO : ScriptableObject
{
	[Header("Freeze")]
	public Texture2D FrozenTexture;
	public Material FreezeMaterial;
	public Material FreezeDisabledMaterial;

	[Header("Water")]
	public Shader WaterShader;
	public Material UnderwaterMaterial;
	public Material ShadowOnWaterMaterial;
}
