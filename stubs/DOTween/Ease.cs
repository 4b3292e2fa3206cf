// Stand-in for DOTween (DG.Tweening.Ease, LoopType, RotateMode): the eases, loop kinds and rotate mode
// the game uses, and the curve of each ease.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear, InOutSine, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, OutBack, OutElastic, OutBounce, InOutBounce, OutFlash
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast }

    static class EaseCurve
    {
        // Value of the ease at progress t (0..1). The Out and InOut forms mirror the In curve:
        // Out(t) = 1 - In(1 - t); InOut runs In over the first half and Out over the second.
        // amplitude: overshoot (Back), amplitude (Elastic) or number of flashes (Flash);
        // period: period of an Elastic, as a fraction of the duration.
        public static float Evaluate(Ease ease, float t, float amplitude, float period)
        {
            if (ease == Ease.Linear) return t;
            string name = ease.ToString();
            string kind = name.StartsWith("InOut") ? "InOut" : name.StartsWith("In") ? "In" : "Out";
            string curve = name.Substring(kind.Length);
            if (kind == "In") return In(curve, t, amplitude, period);
            if (kind == "Out") return 1 - In(curve, 1 - t, amplitude, period);
            return t < 0.5f ? In(curve, 2 * t, amplitude, period) / 2 : 1 - In(curve, 2 - 2 * t, amplitude, period) / 2;
        }

        static float In(string curve, double t, float amplitude, float period)
        {
            double r;
            switch (curve)
            {
                case "Sine": r = 1 - Math.Cos(t * Math.PI / 2); break;
                case "Quad": r = t * t; break;
                case "Cubic": r = t * t * t; break;
                case "Expo": r = t <= 0 ? 0 : Math.Pow(2, 10 * t - 10); break;
                case "Circ": r = 1 - Math.Sqrt(Math.Max(0, 1 - t * t)); break;
                case "Back": r = t * t * ((amplitude + 1) * t - amplitude); break;
                case "Bounce": r = 1 - OutBounce(1 - t); break;
                case "Elastic":
                    if (t <= 0 || t >= 1) return (float)t;
                    double p = period > 0 ? period : 0.3, a = amplitude, s;
                    if (a < 1) { a = 1; s = p / 4; } else s = p / (2 * Math.PI) * Math.Asin(1 / a);
                    r = -(a * Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - s) * 2 * Math.PI / p));
                    break;
                case "Flash":
                    // Goes between start and end (2n - 1) times, n = amplitude rounded, ending on end.
                    double n = Math.Max(1, Math.Round(amplitude)), x = t * t * (2 * n - 1) % 2;
                    r = x <= 1 ? x : 2 - x;
                    break;
                default: throw new NotSupportedException(curve);
            }
            return (float)r;
        }

        static double OutBounce(double t)
        {
            const double k = 7.5625, d = 2.75;
            if (t < 1 / d) return k * t * t;
            if (t < 2 / d) { t -= 1.5 / d; return k * t * t + 0.75; }
            if (t < 2.5 / d) { t -= 2.25 / d; return k * t * t + 0.9375; }
            t -= 2.625 / d;
            return k * t * t + 0.984375;
        }
    }
}
