// Stand-in for DOTween (DG.Tweening.ShortcutExtensions and its Sprite/UI modules): the DO* shortcuts the
// game calls on Transform, RectTransform, SpriteRenderer, Image, CanvasGroup and Camera, and DOKill.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// The fixed seed makes every run give the same shake offsets, unlike DOTween, whose shakes
        /// come out differently from run to run.
        /// </summary>
        static readonly System.Random random = new System.Random(0);

        static Tweener To(object target, float duration, Func<Action<float>> begin) => new Tweener(target, duration, begin);

        static Vector3 Lerp(Vector3 s, Vector3 e, float k) => s + (e - s) * k;

        static float Lerp(float s, float e, float k) => s + (e - s) * k;

        public static int DOKill(this Component target, bool complete = false) => Tween.Kill(target, complete);

        /// <summary>
        /// snapping is ignored in this stub, so positions move smoothly; in DOTween, true snaps the
        /// tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float duration, bool snapping = false) =>
            To(t, duration, () => { Vector3 s = t.position; return k => t.position = Lerp(s, end, k); });

        public static Tweener DOMoveY(this Transform t, float end, float duration) =>
            To(t, duration, () => { float s = t.position.y; return k => { Vector3 p = t.position; p.y = Lerp(s, end, k); t.position = p; }; });

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration) =>
            To(t, duration, () => { Vector3 s = t.localPosition; return k => t.localPosition = Lerp(s, end, k); });

        public static Tweener DOLocalMoveX(this Transform t, float end, float duration) =>
            To(t, duration, () => { float s = t.localPosition.x; return k => { Vector3 p = t.localPosition; p.x = Lerp(s, end, k); t.localPosition = p; }; });

        public static Tweener DOLocalMoveY(this Transform t, float end, float duration) =>
            To(t, duration, () => { float s = t.localPosition.y; return k => { Vector3 p = t.localPosition; p.y = Lerp(s, end, k); t.localPosition = p; }; });

        // Blendable moves add their change since the last frame, so several can act on one transform.
        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 by, float duration) =>
            To(t, duration, () => { float last = 0; return k => { t.localPosition += by * (k - last); last = k; }; });

        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            To(t, duration, () => { Vector3 s = t.localScale; return k => t.localScale = Lerp(s, end, k); });

        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(new Vector3(end, end, end), duration);

        // RotateMode.Fast: each angle takes the shortest way round (never more than 180 degrees).
        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            To(t, duration, () => { Vector3 s = t.rotation.eulerAngles, by = Shortest(s, end); return k => t.rotation = Quaternion.Euler(s + by * k); });

        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode) =>
            To(t, duration, () => { Vector3 s = t.localRotation.eulerAngles, by = Shortest(s, end); return k => t.localRotation = Quaternion.Euler(s + by * k); });

        public static Tweener DOBlendableRotateBy(this Transform t, Vector3 by, float duration) =>
            To(t, duration, () => { float last = 0; return k => { t.rotation = Quaternion.Euler(by * (k - last)) * t.rotation; last = k; }; });

        static Vector3 Shortest(Vector3 s, Vector3 e) => new Vector3(Wrap(e.x - s.x), Wrap(e.y - s.y), Wrap(e.z - s.z));

        static float Wrap(float a)
        {
            a %= 360;
            return a > 180 ? a - 360 : a <= -180 ? a + 360 : a;
        }

        public static Tweener DOShakePosition(this Transform t, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut) =>
            t.DOShakePosition(duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);

        /// <summary>
        /// snapping is ignored here as well, whereas DOTween rounds the shaken position to whole
        /// numbers when it is true.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            Shake(t, duration, () => t.localPosition, v => t.localPosition = v, strength, vibrato, randomness, fadeOut);

        public static Tweener DOShakeScale(this Transform t, float duration, float strength, int vibrato, float randomness, bool fadeOut) =>
            t.DOShakeScale(duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);

        public static Tweener DOShakeScale(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            Shake(t, duration, () => t.localScale, v => t.localScale = v, strength, vibrato, randomness, fadeOut);

        // A shake goes through about `vibrato` random offsets a second in the x/y plane, each turning
        // about 180 degrees (give or take `randomness` degrees) from the last, shrinking if fadeOut, and
        // ends back on the start value.
        static Tweener Shake(Transform t, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 strength, int vibrato, float randomness, bool fadeOut) =>
            To(t, duration, () =>
            {
                Vector3 s = get();
                int n = Math.Max(2, (int)Math.Round(vibrato * duration));
                var points = new Vector3[n + 1];
                double angle = random.NextDouble() * 2 * Math.PI;
                for (int i = 1; i < n; i++)
                {
                    float f = fadeOut ? 1 - (float)i / n : 1;
                    points[i] = new Vector3(strength.x * (float)Math.Cos(angle), strength.y * (float)Math.Sin(angle), 0) * f;
                    angle += Math.PI + (random.NextDouble() * 2 - 1) * randomness * Math.PI / 180;
                }
                return k =>
                {
                    float x = Math.Clamp(k, 0, 1) * n;
                    int i = Math.Min((int)x, n - 1);
                    set(s + Lerp(points[i], points[i + 1], x - i));
                };
            }).SetEase(Ease.Linear);

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 end, float duration) =>
            To(t, duration, () => { Vector2 s = t.sizeDelta; return k => t.sizeDelta = s + (end - s) * k; });

        public static Tweener DOAnchorPosX(this RectTransform t, float end, float duration) =>
            To(t, duration, () => { float s = t.anchoredPosition.x; return k => { Vector2 p = t.anchoredPosition; p.x = Lerp(s, end, k); t.anchoredPosition = p; }; });

        public static Tweener DOFade(this SpriteRenderer r, float alpha, float duration) =>
            Fade(r, duration, () => r.color, c => r.color = c, alpha);

        public static Tweener DOFade(this Image i, float endValue, float duration) =>
            Fade(i, duration, () => i.color, c => i.color = c, endValue);

        static Tweener Fade(object target, float duration, Func<Color> get, Action<Color> set, float end) =>
            To(target, duration, () => { float s = get().a; return k => { Color c = get(); c.a = Lerp(s, end, k); set(c); }; });

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) =>
            To(g, duration, () => { float s = g.alpha; return k => g.alpha = Lerp(s, endValue, k); });

        // Adds its change since the last frame to the colour, so it blends with other colour tweens; the
        // whole change (end less the colour now) is taken when the tween is made, as DOTween does.
        public static Tweener DOBlendableColor(this SpriteRenderer r, Color end, float duration)
        {
            Color s = r.color;
            return To(r, duration, () =>
            {
                float last = 0;
                return k =>
                {
                    Color c = r.color;
                    float d = k - last;
                    last = k;
                    r.color = new Color(c.r + (end.r - s.r) * d, c.g + (end.g - s.g) * d, c.b + (end.b - s.b) * d, c.a + (end.a - s.a) * d);
                };
            });
        }

        public static Tweener DOOrthoSize(this Camera c, float end, float duration) =>
            To(c, duration, () => { float s = c.orthographicSize; return k => c.orthographicSize = Lerp(s, end, k); });
    }
}
