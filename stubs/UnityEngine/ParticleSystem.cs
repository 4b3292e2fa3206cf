// Stand-in for Unity's engine (UnityEngine.ParticleSystem and its main and emission modules): no
// particles; it holds whether it plays, its duration, start lifetime and emission settings.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMax;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constantMax = constant };
        }

        // The modules write through to their particle system, as Unity's do.
        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public float duration => _ps._duration;
            public MinMaxCurve startLifetime { set => _ps._startLifetime = value; }
            public float startLifetimeMultiplier { set => _ps._startLifetime.constantMax = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem _ps;
            internal EmissionModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get => _ps._emissionEnabled; set => _ps._emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => _ps._rateOverTime; set => _ps._rateOverTime = value; }
        }

        float _duration = 5f;
        MinMaxCurve _startLifetime = 5f, _rateOverTime = 10f;
        bool _emissionEnabled = true;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public bool isPlaying { get; private set; } = true;
        public void Stop() => isPlaying = false;
    }
}
