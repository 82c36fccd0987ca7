// Stand-in for DOTween's TweenSettingsExtensions (settings, callbacks, sequence building) and TweenExtensions (control).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // Only the curve is stored; DOTween's SetEase also resets the overshoot and period to
            // their defaults and clears any custom ease, settings this stub does not have.
            if (t != null && t.active) t.easeType = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween => t == null ? t : SetLoops(t, loops, t.loopType);

        // -1 loops forever; settings are locked once the tween has run or sits in a sequence.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || !t.active || t.creationLocked) return t;
            t.loops = loops < -1 ? 0 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        // The end value becomes an offset from the value captured when the tween starts.
        public static T SetRelative<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.creationLocked) t.isRelative = true;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onStart = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onPlay = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onStepComplete = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onKill = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s?.Insert(t, s.duration);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s?.Insert(t, s.lastTweenInsertTime);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s?.AppendInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s?.InsertCallback(callback, s.duration);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s?.InsertCallback(callback, atPosition);
            return s;
        }
    }

    public static class TweenExtensions
    {
        // Nested tweens are controlled through their sequence only.
        static bool Controllable(Tween t) => t != null && t.active && !t.isSequenced;

        public static void Kill(this Tween t, bool complete = false)
        {
            if (Controllable(t)) TweenManager.Guard(() => { TweenManager.Kill(t, complete); return 0; });
        }

        // A coroutine (on the hidden DOTween object) that ends once the tween is killed or completed.
        public static YieldInstruction WaitForKill(this Tween t)
        {
            if (t == null || !t.active) return null;
            return TweenManager.Runner.StartCoroutine(TweenManager.WaitForKill(t));
        }
    }
}
