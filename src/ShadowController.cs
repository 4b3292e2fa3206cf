/*
 * Updates every registered SpriteShadow each frame with strength, offset and angle sampled from
 * three curves at a slowly advancing time, or with fixed values if any curve is missing; the
 * getters return the values last computed in Update.
 */
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]													//Remove the possibility to add this script multiple times to the same object
public class ShadowController : MonoBehaviour {

	// ---- Animation Curves ----
	public AnimationCurve StrengthOverTime;
	public AnimationCurve OffsetOverTime;
	public AnimationCurve AngleOverTime;

	// ---- Inspector Settings ----
	[Range(0, 10)]
	public float Speed = 1f;

	// ---- Other Things ----
	private List<SpriteShadow> _shadows;
	private float _time;
	private float _strength;
	private float _offset;
	private float _angle;

	private void Awake() {
		// A random start between 0 and 1 keeps separate controllers out of phase.
		_time = Random.value;
	}

	private void Update() {
		if(_shadows != null) {
			if(StrengthOverTime != null && OffsetOverTime != null && AngleOverTime != null) {
				_strength = StrengthOverTime.Evaluate(_time);
				_offset = OffsetOverTime.Evaluate(_time);
				// The curve yields turns, which are scaled to degrees: 0.25 gives 90.
				_angle = AngleOverTime.Evaluate(_time) * 360f;
			}
			else {
				_strength = 0.2f;
				_offset = 0.2f;
				_angle = 72;
			}
			foreach(SpriteShadow shadow in _shadows) {
				shadow.UpdateShadow(_strength, _offset, _angle);
			}

			// Time advances by Speed × 0.001 per second, so at Speed 1 the curves move one unit
			// every 1000 seconds.
			_time += Time.deltaTime * Speed * 0.001f;
		}
	}

	public void RegisterShadow(SpriteShadow shadow) {
		if(_shadows == null)
			_shadows = new List<SpriteShadow>();

		_shadows.Add(shadow);
	}
	public void UnregisterShadow(SpriteShadow shadow) {
		if(_shadows != null)
			_shadows.Remove(shadow);
	}

	public float GetTime() { return _time; }
	public float GetStrength() { return _strength; }
	public float GetOffset() { return _offset; }
	public float GetAngle() { return _angle; }
}
