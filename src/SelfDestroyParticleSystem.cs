/*
 * Destroys its game object one second past the particle system's main duration.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class SelfDestroyParticleSystem : MonoBehaviour {

	// Use this for initialization
	private void Start () {
		Destroy(gameObject, GetComponent<ParticleSystem>().main.duration + 1.0f);
	}
}
