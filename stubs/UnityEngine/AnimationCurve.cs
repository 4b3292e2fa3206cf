// Stand-in for Unity's engine (UnityEngine.AnimationCurve, UnityEngine.Keyframe): a curve of keys,
// read linearly between keys and clamped at its ends; a curve without keys gives 0.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    Keyframe k0 = keys[i - 1], k1 = keys[i];
                    return k0.value + (k1.value - k0.value) * (time - k0.time) / (k1.time - k0.time);
                }
            return keys[keys.Length - 1].value;
        }
    }
}
