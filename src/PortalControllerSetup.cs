/*
 * Inspector values PortalController reads at setup: the arrow and its idle alpha.
 */
using UnityEngine;

public class PortalControllerSetup : MonoBehaviour {

	// ---- Arrow ----
	public GameObject Arrow;
	[Range(0f, 1f)]
	public float ArrowAlphaWhenDisabled = 0.25f;
}
