// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): camera effects the
// game only turns on and off (Behaviour.enabled); nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour { }

    public class VignetteAndChromaticAberration : MonoBehaviour { }
}
