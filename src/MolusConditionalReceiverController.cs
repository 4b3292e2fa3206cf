using UnityEngine;

/// <summary>
/// Molus conditional receiver controller.
/// It tells to a TiledItem (gameObject having both TiledItemSetup and MolusReceiverControllerSetup scripts on it)
///   if it can receive a molus (molus receiver) by default, then to the game layer.
/// </summary>
public class MolusConditionalReceiverController : MonoBehaviour {

    //!< Flag used to set wheter the TiledItem can receive a molus by default
    public bool CanReceiveMolusByDefault = true;

	/// <summary>
	/// Check if controller can apply the molus effect of molus.
	/// </summary>
	/// <returns><c>true</c>, if apply molus effect of molus was cand, <c>false</c> otherwise.</returns>
	/// <param name="molus">Molus.</param>
	public virtual bool CanApplyMolusEffectOfMolus(MolusBaseBehaviour molus) {
		return true;
	}
	
	/// <summary>
	/// Fallbacks if cannot apply molus effect of molus.
	/// </summary>
	/// <param name="molus">Molus.</param>
	public virtual void FallBackCannotApplyMolusEffectOfMolus(MolusBaseBehaviour molus) {
		// Do nothing
	}
}
