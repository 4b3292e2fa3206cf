using UnityEngine;

public class NPCControllerSetup : CharacterBaseControllerSetup {
	// ---- Threat related ----
	[SerializeField]	public int ThreatLevelByDefault = 0; // 0 = non threatening NPC, 1, 2, 3 = level of threat of a NPC
	
}
