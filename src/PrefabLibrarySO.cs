/*
 * Holds prefab references in one asset assignable from the inspector: particle effects, throwable
 * trails, NPCs, Molus and moving Molus pieces, a water shade and a tutorial arrow. The headers
 * only group the fields in the inspector.
 */
using UnityEngine;

// This class is used to store all prefabs used in the game
[System.Serializable]
public class PrefabLibrarySO : ScriptableObject
{
	[Header("Particle Systems")]
	public GameObject DrownParticleSystem;
	public GameObject FightParticleSystem;
	public GameObject SpeedParticleSystem;
	public GameObject RicochetParticleSystem;
	public GameObject ImpactParticleSystem;
	public GameObject SplashParticleSystem;
	public GameObject ThrowableDefaultTrail;
	public GameObject ThrowableSmallTrail;
	[Header("NPC")]
	public GameObject NPCPlungerPrefab;
	public GameObject NPCBomberBoyPrefab;
	[Header("Molus")]
	public GameObject MolusHookPrefab;
	[Header("Moving Molus")]
	public GameObject MomoBomberBoyWavePrefab;
	public GameObject MomoRicochetStonePrefab;
	public GameObject MomoBoomerangPrefab;
	public GameObject MomoHookPrefab;
	public GameObject MomoFishPrefab;
	[Header("Water shades")]
	public GameObject WaterCircleShade;
	[Header("Tutorial")]
	public GameObject TutorialArrow;
}
