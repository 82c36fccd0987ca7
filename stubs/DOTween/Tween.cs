// Stand-in for DOTween's Tween and Tweener: time position, loops, callbacks and the Goto step shared by tweeners and sequences.
using System;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public object target { get; internal set; }
        public bool active { get; internal set; } = true;

        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal bool isRelative, isSequenced, creationLocked, autoKill = true;
        internal bool isPlaying = true, isComplete, isBackwards, startupDone, playedOnce;
        internal float position;
        internal int completedLoops;
        internal TweenCallback onStart, onPlay, onStepComplete, onComplete, onKill;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal bool TargetDestroyed => target is UnityEngine.Object o && o == null;

        // Captures start values (tweeners) or orders the timeline (sequences); false when there is nothing to run.
        internal abstract bool Startup();

        // Applies the current position; returns true when the tween must be killed.
        internal abstract bool ApplyTween(float prevPosition, int prevCompletedLoops, int newCompletedSteps, bool useInversePosition, bool update);

        // Places the tween at a position and completed-loop count, firing the callbacks DOTween fires.
        // update = a normal time step (OnStart/OnPlay/OnStepComplete and sequence callbacks run), else a jump (Complete, Rewind).
        // Returns true when the tween should be killed (auto-kill after completing, or failed).
        internal static bool DoGoto(Tween t, float toPosition, int toCompletedLoops, bool update)
        {
            if (!t.startupDone && !t.Startup()) return true;
            if (!t.playedOnce && update)
            {
                t.playedOnce = true;
                if (t.onStart != null) { TweenManager.Fire(t.onStart); if (!t.active) return true; }
                if (t.onPlay != null) { TweenManager.Fire(t.onPlay); if (!t.active) return true; }
            }
            float prevPosition = t.position;
            int prevCompletedLoops = t.completedLoops;
            t.completedLoops = toCompletedLoops;
            bool wasRewound = t.position <= 0 && prevCompletedLoops <= 0;
            bool wasComplete = t.isComplete;
            if (t.loops != -1) t.isComplete = t.completedLoops == t.loops;
            int newCompletedSteps = 0;
            if (update)
            {
                if (t.isBackwards)
                {
                    newCompletedSteps = t.completedLoops < prevCompletedLoops ? prevCompletedLoops - t.completedLoops : (toPosition <= 0 && !wasRewound ? 1 : 0);
                    if (wasComplete) newCompletedSteps--;
                }
                else newCompletedSteps = t.completedLoops > prevCompletedLoops ? t.completedLoops - prevCompletedLoops : 0;
            }
            else if (t is Sequence) newCompletedSteps = Math.Abs(prevCompletedLoops - toCompletedLoops);

            t.position = toPosition;
            if (t.position > t.duration) t.position = t.duration;
            else if (t.position <= 0) t.position = t.completedLoops > 0 || t.isComplete ? t.duration : 0;
            if (t.isPlaying) t.isPlaying = t.isBackwards ? !(t.completedLoops == 0 && t.position <= 0) : !t.isComplete;

            bool hasLoops = t.loops == -1 || t.loops > 1;
            bool useInversePosition = hasLoops && t.loopType == LoopType.Yoyo
                && (t.position < t.duration ? t.completedLoops % 2 != 0 : t.completedLoops % 2 == 0);
            if (t.ApplyTween(prevPosition, prevCompletedLoops, newCompletedSteps, useInversePosition, update)) return true;

            if (newCompletedSteps > 0 && update && t.onStepComplete != null)
            {
                for (int i = 0; i < newCompletedSteps; i++)
                {
                    TweenManager.Fire(t.onStepComplete);
                    if (!t.active) break;
                }
            }
            if (t.isComplete && !wasComplete && t.onComplete != null) TweenManager.Fire(t.onComplete);
            return t.autoKill && t.isComplete;
        }

        // Jumps to an absolute time (loops included), as a sequence does with its nested tweens.
        internal static bool Goto(Tween t, float to, bool andPlay, bool update)
        {
            t.isPlaying = andPlay;
            int toLoops;
            float toPos;
            if (t.duration <= 0) { toLoops = 1; toPos = 0; }
            else { toLoops = (int)Math.Floor(to / t.duration); toPos = to % t.duration; }
            if (t.loops != -1 && toLoops >= t.loops) { toLoops = t.loops; toPos = t.duration; }
            else if (toPos >= t.duration) toPos = 0;
            return DoGoto(t, toPos, toLoops, update);
        }
    }

    public abstract class Tweener : Tween
    {
    }

    // A tweener whose start capture and value application are given as delegates by the shortcut that made it.
    internal sealed class TweenerCore : Tweener
    {
        internal Action<TweenerCore> startup;
        internal Action<TweenerCore, float> apply; // receives the raw time position within the current loop

        internal TweenerCore(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
        }

        // Loops already done, for LoopType.Incremental (each loop starts where the previous one ended).
        internal int IncrementalLoops => loopType == LoopType.Incremental ? (isComplete ? completedLoops - 1 : completedLoops) : 0;

        internal float Eased(float pos) => IncrementalLoops + EaseManager.Evaluate(easeType, pos, duration);

        internal override bool Startup()
        {
            startupDone = true;
            if (!TargetDestroyed) startup?.Invoke(this);
            return true;
        }

        internal override bool ApplyTween(float prevPosition, int prevCompletedLoops, int newCompletedSteps, bool useInversePosition, bool update)
        {
            if (TargetDestroyed) return false;
            apply(this, useInversePosition ? duration - position : position);
            return false;
        }
    }
}
