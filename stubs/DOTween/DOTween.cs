// Stand-in for DOTween (DG.Tweening.DOTween): set-up and sequence creation.
namespace DG.Tweening
{
    public static class DOTween
    {
        // Nothing to set up: tweens step with the engine's frames from the first one made.
        public static void Init() { }

        public static Sequence Sequence() => new Sequence();
    }
}
