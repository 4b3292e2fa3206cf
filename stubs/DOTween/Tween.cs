// Stand-in for DOTween (DG.Tweening.Tween, Tweener, Sequence and their settings): tweens advance on the
// engine's frames (Engine.AfterUpdate, by Time.deltaTime), after their delay; a tween on a destroyed target
// dies with it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal static readonly List<Tween> Running = new List<Tween>();

        static Tween() { Engine.AfterUpdate += Update; }

        internal object target;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal float amplitude = 1.70158f, period;
        internal Action onComplete;
        internal bool active = true, playing = true;
        float time;
        bool started, done;

        protected Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            Running.Add(this);
        }

        // Length with delay and loops; infinite for endless loops.
        internal float Span => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        internal static bool Dead(object target) => target is UnityEngine.Object o && o == null;

        // True once the tween's target (for a sequence, one of its tweens' targets) is destroyed.
        internal virtual bool Lost => Dead(target);

        static void Update()
        {
            foreach (Tween t in Running.ToArray())
            {
                if (!t.active) continue;
                if (t.Lost) t.active = false;
                else if (t.playing)
                {
                    // as in DOTween, an error in a tween or its callback is logged and ends that tween only
                    try { t.Goto(t.time + Time.deltaTime, true); }
                    catch (Exception x) { t.active = false; Debug.LogException(x); }
                }
            }
            Running.RemoveAll(t => !t.active);
        }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (Tween t in Running.ToArray())
            {
                if (!t.active || t.target != target) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }

        // Puts the tween at time t (seconds since it was made, delay included). The start value is read
        // when the delay is over. A top-level tween that reaches its end stops before its OnComplete runs.
        internal void Goto(float t, bool topLevel)
        {
            time = t;
            const float e = 1e-5f; // frame times add up with float rounding
            if (t + e < delay || Dead(target)) return;
            if (!started) { started = true; Begin(); }
            float d = t - delay;
            bool end = loops >= 0 && d + e >= duration * loops;
            int loop = end ? loops - 1 : duration > 0 ? (int)((d + e) / duration) : 0;
            float p = end || duration <= 0 ? 1 : Math.Max(0, d / duration - loop);
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
            Set(loop, p);
            if (!end) { done = false; return; }
            if (done) return;
            done = true;
            if (topLevel) active = false;
            onComplete?.Invoke();
        }

        internal abstract void Begin();

        // Shows loop number `loop` at raw progress p (0..1).
        internal abstract void Set(int loop, float p);

        public CustomYieldInstruction WaitForCompletion() => new Completion(this);

        sealed class Completion : CustomYieldInstruction
        {
            readonly Tween tween;
            public Completion(Tween tween) { this.tween = tween; }
            public override bool keepWaiting => tween.active;
        }
    }

    // A tween of one value: `begin` reads the start value and gives the setter of the eased progress k
    // (0 = start, 1 = end; k + n on loop n of Incremental loops; beyond 0..1 for overshooting eases).
    public sealed class Tweener : Tween
    {
        readonly Func<Action<float>> begin;
        Action<float> apply;

        internal Tweener(object target, float duration, Func<Action<float>> begin) : base(target, duration)
        {
            this.begin = begin;
        }

        internal override void Begin() => apply = begin();

        internal override void Set(int loop, float p)
        {
            float k = EaseCurve.Evaluate(ease, p, amplitude, period);
            apply(loopType == LoopType.Incremental ? k + loop : k);
        }
    }

    // Tweens played one after another; they leave the running list and follow the sequence's time.
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        int lastLoop;

        internal Sequence() : base(null, 0) { ease = Ease.Linear; }

        public Sequence Append(Tween t)
        {
            Running.Remove(t);
            items.Add((duration, t));
            duration += t.Span;
            return this;
        }

        internal override bool Lost => items.Exists(i => i.tween.Lost);

        internal override void Begin() { }

        internal override void Set(int loop, float p)
        {
            if (loop != lastLoop)
            {
                foreach (var i in items) i.tween.Goto(i.tween.Span, false);
                lastLoop = loop;
            }
            foreach (var i in items) i.tween.Goto(p >= 1 ? i.tween.Span : p * duration - i.at, false);
        }
    }

    // What the game calls on a tween itself.
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete && t.loops >= 0) t.Goto(t.Span, true);
            t.active = false;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            t.ease = ease;
            t.amplitude = amplitude;
            t.period = period;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }

        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }

        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
    }
}
