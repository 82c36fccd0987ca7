// Stand-in for DOTween's TweenManager and its hidden [DOTween] component: the active tween list, advanced each frame from an Update.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace DG.Tweening
{
    internal sealed class TweenRunner : MonoBehaviour
    {
        void Update()
        {
            TweenManager.Update(Time.deltaTime);
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>(); // top-level tweens only; nested ones belong to their sequence
        static readonly List<Exception> errors = new List<Exception>();
        static TweenRunner runner;
        static bool runnerCreated;
        static int depth;

        internal static TweenRunner Runner
        {
            get { EnsureRunner(); return runner; }
        }

        static void EnsureRunner()
        {
            if (runner != null) return;
            if (runnerCreated)
            {
                // The hidden object was destroyed (engine reset): the old world's tweens go with it.
                foreach (var t in tweens) Discard(t);
                tweens.Clear();
            }
            var go = new GameObject("[DOTween]");
            go.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<TweenRunner>();
            runnerCreated = true;
        }

        internal static void Add(Tween t)
        {
            EnsureRunner();
            tweens.Add(t);
        }

        internal static void RemoveActive(Tween t) => tweens.Remove(t);

        // Runs a callback; an exception is kept and rethrown when the outermost tween operation ends,
        // so the tween that fired it and the others stay consistent.
        internal static void Fire(TweenCallback callback)
        {
            if (depth == 0) { callback(); return; }
            try { callback(); }
            catch (Exception e) { errors.Add(e); }
        }

        internal static T Guard<T>(Func<T> operation)
        {
            depth++;
            T result;
            try { result = operation(); }
            finally { depth--; }
            if (depth == 0 && errors.Count > 0)
            {
                var first = errors[0];
                for (int i = 1; i < errors.Count; i++) Debug.LogException(errors[i]);
                errors.Clear();
                ExceptionDispatchInfo.Capture(first).Throw();
            }
            return result;
        }

        internal static void Update(float deltaTime) => Guard(() =>
        {
            foreach (var t in tweens.ToArray()) Step(t, deltaTime);
            return 0;
        });

        static void Step(Tween t, float deltaTime)
        {
            if (!t.active) return;
            if (t.TargetDestroyed) { tweens.Remove(t); Discard(t); return; }
            if (!t.isPlaying) return;
            t.creationLocked = true;
            if (!t.startupDone && !t.Startup()) { Despawn(t); return; }
            float toPosition = t.position;
            int toLoops = t.completedLoops;
            bool wasEndPosition = toPosition >= t.duration;
            if (t.duration <= 0)
            {
                toPosition = 0;
                toLoops = t.loops == -1 ? t.completedLoops + 1 : t.loops;
            }
            else
            {
                toPosition += deltaTime;
                while (toPosition >= t.duration && (t.loops == -1 || toLoops < t.loops))
                {
                    toPosition -= t.duration;
                    toLoops++;
                }
                if (wasEndPosition) toLoops--; // the position is kept at the end after a loop, not at 0
                if (t.loops != -1 && toLoops >= t.loops) toPosition = t.duration;
            }
            if (Tween.DoGoto(t, toPosition, toLoops, true)) Despawn(t);
        }

        // Kills a tween without callbacks (its target is gone).
        static void Discard(Tween t)
        {
            t.active = false;
            t.isPlaying = false;
            if (t is Sequence s) foreach (var n in s.sequencedTweens) Discard(n);
        }

        // Kills a tween: OnKill runs once, then the nested tweens of a sequence are killed too.
        internal static void Despawn(Tween t)
        {
            if (!t.active) return;
            t.active = false;
            t.isPlaying = false;
            tweens.Remove(t);
            if (t.onKill != null) Fire(t.onKill);
            if (t is Sequence s) foreach (var n in s.sequencedTweens) Despawn(n);
        }

        internal static bool Complete(Tween t)
        {
            if (t.loops == -1 || t.isComplete) return false;
            Tween.DoGoto(t, t.duration, t.loops, false);
            t.isPlaying = false;
            if (t.autoKill) Despawn(t);
            return true;
        }

        internal static void Kill(Tween t, bool complete)
        {
            if (complete) Complete(t);
            Despawn(t);
        }

        internal static bool Pause(Tween t)
        {
            if (!t.isPlaying) return false;
            t.isPlaying = false;
            return true;
        }

        internal static bool Play(Tween t)
        {
            if (t.isPlaying || t.isComplete) return false;
            t.isPlaying = true;
            if (t.playedOnce && t.onPlay != null) Fire(t.onPlay);
            return true;
        }

        // Rewinds to the start (values included, start values are not captured again) and plays.
        internal static bool Restart(Tween t)
        {
            bool wasPaused = !t.isPlaying;
            t.isBackwards = false;
            t.isPlaying = false;
            if (t.position > 0 || t.completedLoops > 0 || !t.startupDone) Tween.DoGoto(t, 0, 0, false);
            t.isPlaying = true;
            if (wasPaused && t.playedOnce && t.onPlay != null) Fire(t.onPlay);
            return true;
        }

        // Applies an operation to the top-level tweens of a target; returns how many it affected.
        internal static int ForTarget(object target, Func<Tween, bool> operation)
        {
            if (target == null) return 0;
            return Guard(() =>
            {
                int count = 0;
                foreach (var t in tweens.ToArray())
                    if (t.active && ReferenceEquals(t.target, target) && operation(t)) count++;
                return count;
            });
        }

        internal static int KillAll(bool complete) => Guard(() =>
        {
            int count = 0;
            if (complete)
                foreach (var t in tweens.ToArray())
                    if (t.active && t.autoKill && Complete(t)) count++;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                Despawn(t);
                count++;
            }
            return count;
        });

        internal static IEnumerator WaitForKill(Tween t)
        {
            while (t.active) yield return null;
        }
    }
}
