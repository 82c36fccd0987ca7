// Stand-in for DOTween's shortcut extensions (ShortcutExtensions, ShortcutExtensions43, ShortcutExtensions46): tweens on components.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    // Builds the tweeners behind the shortcuts; the shortcut's component is the tween's target.
    internal static class TweenFactory
    {
        internal static Tweener To(object target, Func<float> get, Action<float> set, float endValue, float duration) =>
            Make(target, get, set, endValue, duration, (a, b, k) => a + (b - a) * k, (a, b) => a + b, null);

        internal static Tweener To(object target, Func<Vector2> get, Action<Vector2> set, Vector2 endValue, float duration) =>
            Make(target, get, set, endValue, duration,
                (a, b, k) => new Vector2(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k), (a, b) => new Vector2(a.x + b.x, a.y + b.y), null);

        internal static Tweener To(object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration,
            Func<Vector3, Vector3, Vector3> adjustEnd = null) =>
            Make(target, get, set, endValue, duration, Lerp, Add, adjustEnd);

        internal static Tweener To(object target, Func<Color> get, Action<Color> set, Color endValue, float duration) =>
            Make(target, get, set, endValue, duration,
                (a, b, k) => new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a), null);

        // Start value captured when the tween starts; relative mode adds the end value to it.
        static Tweener Make<T>(object target, Func<T> get, Action<T> set, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> adjustEnd)
        {
            T start = default, end = default;
            var t = new TweenerCore(target, duration)
            {
                startup = tw =>
                {
                    start = get();
                    end = tw.isRelative ? add(start, endValue) : adjustEnd != null ? adjustEnd(start, endValue) : endValue;
                },
                apply = (tw, pos) => set(lerp(start, end, tw.Eased(pos))),
            };
            TweenManager.Add(t);
            return t;
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float k) => new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);
        internal static Vector3 Add(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        internal static Vector3 WithX(Vector3 v, float x) => new Vector3(x, v.y, v.z);
        internal static Vector3 WithY(Vector3 v, float y) => new Vector3(v.x, y, v.z);
        internal static Color WithAlpha(Color c, float a) => new Color(c.r, c.g, c.b, a);

        // RotateMode.Fast: each axis takes the shortest way (at most 180 degrees) from the start angles.
        internal static Vector3 Shortest(Vector3 start, Vector3 end)
        {
            static float Axis(float s, float e)
            {
                if (e > 360) e %= 360;
                float change = e - s, abs = Math.Abs(change);
                if (abs > 180) change = change > 0 ? -(360 - abs) : 360 - abs;
                return s + change;
            }
            return new Vector3(Axis(start.x, end.x), Axis(start.y, end.y), Axis(start.z, end.z));
        }

        // Segment durations of a punch or shake: growing segments that add up to the duration.
        internal static float[] SegmentDurations(int count, float duration)
        {
            var durations = new float[count];
            float sum = 0;
            for (int i = 0; i < count; i++) sum += durations[i] = duration * (i + 1) / count;
            for (int i = 0; i < count; i++) durations[i] *= duration / sum;
            return durations;
        }

        // A tween through offsets from the start value (punch, shake), eased per segment, ending at the start value.
        internal static Tweener Waypoints(object target, Func<Vector3> get, Action<Vector3> set, Vector3[] offsets, float duration)
        {
            var durations = SegmentDurations(offsets.Length, duration);
            Vector3 start = default;
            var t = new TweenerCore(target, duration)
            {
                startup = tw => start = get(),
                apply = (tw, pos) =>
                {
                    int i = 0;
                    float segmentStart = 0;
                    var from = new Vector3(0, 0, 0);
                    while (i < offsets.Length - 1 && pos > segmentStart + durations[i])
                    {
                        segmentStart += durations[i];
                        from = offsets[i++];
                    }
                    set(Add(start, Lerp(from, offsets[i], EaseManager.Evaluate(tw.easeType, pos - segmentStart, durations[i]))));
                },
            };
            TweenManager.Add(t);
            return t;
        }

        internal static float Magnitude(Vector3 v) => (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);

        internal static Vector3 ClampMagnitude(Vector3 v, float max)
        {
            float m = Magnitude(v);
            return m > max && m > 0 ? new Vector3(v.x / m * max, v.y / m * max, v.z / m * max) : v;
        }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DOPause(this Component target) => DOTween.Pause(target);

        public static int DOPlay(this Component target) => DOTween.Play(target);

        public static int DORestart(this Component target, bool includeDelay = true) => DOTween.Restart(target, includeDelay);

        /// <summary>
        /// The snapping argument is ignored in this stub, unlike DOTween, where true rounds the
        /// tweened values to whole numbers.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            TweenFactory.To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        /// <summary>
        /// Here too snapping has no effect, whereas DOTween rounds the X value to integers when it
        /// is true.
        /// </summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            TweenFactory.To(target, () => target.localPosition.x, x => target.localPosition = TweenFactory.WithX(target.localPosition, x), endValue, duration);

        /// <summary>
        /// Snapping is dropped here, while DOTween would round the Y value to integers.
        /// </summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            TweenFactory.To(target, () => target.localPosition.y, y => target.localPosition = TweenFactory.WithY(target.localPosition, y), endValue, duration);

        /// <summary>
        /// Snapping is ignored for the world Y as well; DOTween rounds it to whole numbers when
        /// snapping is true.
        /// </summary>
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            TweenFactory.To(target, () => target.position.y, y => target.position = TweenFactory.WithY(target.position, y), endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            TweenFactory.To(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            TweenFactory.To(target, () => target.localScale.x, x => target.localScale = TweenFactory.WithX(target.localScale, x), endValue, duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            TweenFactory.To(target, () => target.localScale.y, y => target.localScale = TweenFactory.WithY(target.localScale, y), endValue, duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            TweenFactory.To(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration,
                mode == RotateMode.Fast ? TweenFactory.Shortest : null);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            TweenFactory.To(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration,
                mode == RotateMode.Fast ? TweenFactory.Shortest : null);

        // Swings the local rotation towards the punch and back with decaying oscillations.
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            elasticity = Math.Clamp(elasticity, 0, 1);
            float strength = TweenFactory.Magnitude(punch);
            int count = Math.Max(2, (int)(vibrato * duration));
            float decay = strength / count;
            var offsets = new Vector3[count];
            for (int i = 0; i < count - 1; i++)
            {
                if (i == 0) offsets[i] = punch;
                else if (i % 2 != 0)
                {
                    var v = TweenFactory.ClampMagnitude(punch, strength * elasticity);
                    offsets[i] = new Vector3(-v.x, -v.y, -v.z);
                }
                else offsets[i] = TweenFactory.ClampMagnitude(punch, strength);
                strength -= decay;
            }
            return TweenFactory.Waypoints(target, () => target.localEulerAngles, v => target.localEulerAngles = v, offsets, duration);
        }

        // Shakes the local position in the XY plane in random directions, fading out, and returns to the start.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            // This stub never reads snapping, whereas DOTween rounds the shaken position to whole
            // numbers when it is set.
            int count = Math.Max(2, (int)(vibrato * duration));
            float decay = strength / count, angle = UnityEngine.Random.Range(0f, 360f);
            var offsets = new Vector3[count];
            for (int i = 0; i < count - 1; i++)
            {
                if (i > 0) angle = angle - 180 + UnityEngine.Random.Range(-randomness, randomness);
                double rad = angle * Math.PI / 180;
                offsets[i] = new Vector3((float)Math.Cos(rad) * strength, (float)Math.Sin(rad) * strength, 0);
                if (fadeOut) strength -= decay;
            }
            return TweenFactory.Waypoints(target, () => target.localPosition, v => target.localPosition = v, offsets, duration);
        }

        // A sequence (target: the transform, ease OutQuad) moving the local position linearly to endValue
        // while hopping numJumps times jumpPower high; relative mode (on the sequence) makes endValue an offset.
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            // Snapping is ignored in this jump, while DOTween rounds the position values to
            // integers when it is true.
            if (numJumps < 1) numJumps = 1;
            Vector3 start = default;
            var jump = new TweenerCore(target, duration) { easeType = Ease.Linear };
            jump.startup = tw => start = target.localPosition;
            jump.apply = (tw, pos) =>
            {
                float f = duration > 0 ? Math.Clamp(pos / duration, 0, 1) : 1;
                float phase = f * numJumps * 2, part = phase - (float)Math.Floor(phase);
                float hop = EaseManager.Evaluate(Ease.OutQuad, (int)phase % 2 == 0 ? part : 1 - part, 1);
                float offsetY = tw.isRelative ? endValue.y : endValue.y - start.y;
                float x = tw.isRelative ? start.x + endValue.x * f : start.x + (endValue.x - start.x) * f;
                float z = tw.isRelative ? start.z + endValue.z * f : start.z + (endValue.z - start.z) * f;
                target.localPosition = new Vector3(x, start.y + jumpPower * hop + offsetY * EaseManager.Evaluate(Ease.OutQuad, f, 1), z);
            };
            var s = DOTween.Sequence();
            s.Append(jump);
            s.target = target;
            s.easeType = Ease.OutQuad;
            return s;
        }
    }

    public static class ShortcutExtensions43
    {
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            TweenFactory.To(target, () => target.color, c => target.color = c, endValue, duration);
    }

    public static class ShortcutExtensions46
    {
        /// <summary>
        /// The anchored position is never snapped here, although DOTween rounds it to integers when
        /// snapping is true.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            TweenFactory.To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);

        /// <summary>
        /// Snapping is likewise ignored for the anchored X, unlike DOTween.
        /// </summary>
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            TweenFactory.To(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration);

        public static Tweener DOColor(this Image target, Color endValue, float duration) =>
            TweenFactory.To(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOColor(this Text target, Color endValue, float duration) =>
            TweenFactory.To(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            TweenFactory.To(target, () => target.alpha, a => target.alpha = a, endValue, duration);

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            TweenFactory.To(target, () => target.color.a, a => target.color = TweenFactory.WithAlpha(target.color, a), endValue, duration);

        public static Tweener DOFade(this Text target, float endValue, float duration) =>
            TweenFactory.To(target, () => target.color.a, a => target.color = TweenFactory.WithAlpha(target.color, a), endValue, duration);
    }
}
