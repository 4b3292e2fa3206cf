/*
 * Settings for one sound effect: its DeAudio clip in the FX group, whether only one instance may
 * play, a lock duration and a pitch variation. IsLocked carries no logic here, so the calling code
 * must set it and clear it once LockDuration has passed.
 */
using DG.DeAudio;
using UnityEngine;

[System.Serializable]
public class Sound {

	public DeAudioClipData Clip = new DeAudioClipData(DeAudioGroupId.FX, false);
	public bool SingleInstance;
	[Tooltip("Forbid to play again this sound if it has been started less than LockDuration seconds ago.\nIt will be ignored if SingleInstance is checked.")]
	[ConditionalHide("SingleInstance", true, Inverse = true)] public float LockDuration = 0.25f;
	[Range(0, 2)]
	public float PitchVariation;

	#region PROPERTIES

	/// <summary>
	/// check if sound is in lock state.
	/// A sound is lock when : sound has been played because request is ask one time.
	/// But player continue to do something (MOVE, CLICK ON TOUCH,...) that can request sound again.
	/// You have to wait x sec before the sound be available again.
	/// </summary>
	public bool IsLocked {
		get;
		set;
	}

	#endregion PROPERTIES
}
