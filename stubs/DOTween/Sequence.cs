// Stand-in for DOTween's Sequence: a timeline of nested tweens and callbacks, driven as one tween (ease, loops, callbacks).
using System;
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        sealed class Slot
        {
            internal float start, end;
            internal Tween tween;
            internal TweenCallback callback;
        }

        internal readonly List<Tween> sequencedTweens = new List<Tween>();
        List<Slot> slots = new List<Slot>();
        internal float lastTweenInsertTime;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        // Nested tweens are owned by the sequence: not updated on their own, never auto-killed, infinite loops become one.
        internal void Insert(Tween t, float atPosition)
        {
            if (!active || creationLocked || t == null || !t.active || t.isSequenced) return;
            TweenManager.RemoveActive(t);
            lastTweenInsertTime = atPosition;
            t.isSequenced = t.creationLocked = true;
            if (t.loops == -1) t.loops = 1;
            t.autoKill = false;
            // The slot starts exactly at atPosition, unlike DOTween, which first adds the nested
            // tween's delay to the insert position.
            var slot = new Slot { start = atPosition, end = atPosition + t.duration * t.loops, tween = t };
            if (slot.end > duration) duration = slot.end;
            slots.Add(slot);
            sequencedTweens.Add(t);
        }

        internal void InsertCallback(TweenCallback callback, float atPosition)
        {
            if (!active || creationLocked || callback == null) return;
            slots.Add(new Slot { start = atPosition, end = atPosition, callback = callback });
            if (duration < atPosition) duration = atPosition;
        }

        internal void AppendInterval(float interval)
        {
            if (!active || creationLocked) return;
            duration += interval;
        }

        internal override bool Startup()
        {
            if (slots.Count == 0 && onStart == null && onPlay == null && onStepComplete == null && onComplete == null && onKill == null)
                return false; // an empty sequence without callbacks is killed
            startupDone = true;
            slots = slots.OrderBy(s => s.start).ToList();
            if (isRelative) foreach (var t in sequencedTweens) t.isRelative = true;
            return true;
        }

        internal override bool ApplyTween(float prevPosition, int prevCompletedLoops, int newCompletedSteps, bool useInversePosition, bool update)
        {
            float prevPos = prevPosition, newPos = position;
            if (easeType != Ease.Linear)
            {
                prevPos = duration * EaseManager.Evaluate(easeType, prevPos, duration);
                newPos = duration * EaseManager.Evaluate(easeType, newPos, duration);
            }
            float from, to = 0;
            bool prevPosIsInverse = loopType == LoopType.Yoyo
                && (prevPos < duration ? prevCompletedLoops % 2 != 0 : prevCompletedLoops % 2 == 0);
            if (isBackwards) prevPosIsInverse = !prevPosIsInverse;
            if (newCompletedSteps > 0)
            {
                // Run every loop cycle passed since the last update.
                int expectedLoops = completedLoops;
                float expectedPosition = position;
                from = prevPos;
                if (update)
                {
                    for (int done = 0; done < newCompletedSteps; done++)
                    {
                        if (done > 0) from = to;
                        else if (prevPosIsInverse && !isBackwards) from = duration - from;
                        to = prevPosIsInverse ? 0 : duration;
                        if (ApplyInternalCycle(from, to, update, useInversePosition, prevPosIsInverse, true)) return true;
                        if (loopType == LoopType.Yoyo) prevPosIsInverse = !prevPosIsInverse;
                    }
                    // A callback moved or killed the sequence meanwhile.
                    if (expectedLoops != completedLoops || Math.Abs(expectedPosition - position) > float.Epsilon) return !active;
                }
                else
                {
                    if (loopType == LoopType.Yoyo && newCompletedSteps % 2 != 0)
                    {
                        prevPosIsInverse = !prevPosIsInverse;
                        prevPos = duration - prevPos;
                    }
                    newCompletedSteps = 0;
                }
            }
            if (newCompletedSteps == 1 && isComplete) return false; // the loop cycles above reached the end
            if (newCompletedSteps > 0 && !isComplete)
            {
                from = useInversePosition ? duration : 0;
                // A restarting loop rewinds its nested tweens first.
                if (loopType == LoopType.Restart && to > 0) ApplyInternalCycle(duration, 0, false, false, false, false);
            }
            else from = useInversePosition ? duration - prevPos : prevPos;
            return ApplyInternalCycle(from, useInversePosition ? duration - newPos : newPos, update, useInversePosition, prevPosIsInverse, false);
        }

        // Moves the timeline from one position to another: nested tweens are placed, passed callbacks fire.
        // Returns true when the sequence must be killed.
        bool ApplyInternalCycle(float fromPos, float toPos, bool update, bool useInverse, bool prevPosIsInverse, bool multiCycleStep)
        {
            if (toPos < fromPos)
            {
                for (int i = slots.Count - 1; i >= 0; i--)
                {
                    if (!active) return true;
                    var slot = slots[i];
                    if (slot.end < toPos || slot.start > fromPos) continue;
                    if (slot.callback != null)
                    {
                        if (update && prevPosIsInverse) TweenManager.Fire(slot.callback);
                        continue;
                    }
                    var t = slot.tween;
                    if (!t.startupDone) continue; // never reached: nothing to rewind
                    t.isBackwards = true;
                    if (Goto(t, Math.Max(0, toPos - slot.start), false, update)) return true;
                    if (multiCycleStep && t is Sequence) ResetNestedSequence(t, useInverse, prevPosIsInverse, isBackwards);
                }
            }
            else
            {
                for (int i = 0; i < slots.Count; i++)
                {
                    if (!active) return true;
                    var slot = slots[i];
                    if (slot.start > toPos || slot.start > 0 && slot.end <= fromPos || slot.start <= 0 && slot.end < fromPos) continue;
                    if (slot.callback != null)
                    {
                        bool fire = !isBackwards && !useInverse && !prevPosIsInverse || isBackwards && useInverse && !prevPosIsInverse;
                        if (update && fire) TweenManager.Fire(slot.callback);
                        continue;
                    }
                    var t = slot.tween;
                    float gotoPos = Math.Max(0, toPos - slot.start);
                    if (toPos >= slot.end)
                    {
                        // Passed its end: make sure it started and reaches its end (so its OnComplete runs).
                        if (!t.startupDone) t.Startup();
                        if (gotoPos < t.FullDuration) gotoPos = t.FullDuration;
                    }
                    t.isBackwards = false;
                    if (Goto(t, gotoPos, false, update)) return true;
                    if (multiCycleStep && t is Sequence) ResetNestedSequence(t, useInverse, prevPosIsInverse, !isBackwards);
                }
            }
            return false;
        }

        // After a whole loop cycle, puts a nested sequence at the edge the next cycle starts from.
        void ResetNestedSequence(Tween t, bool useInverse, bool prevPosIsInverse, bool directionFlag)
        {
            if (position <= 0 && completedLoops == 0) { t.position = 0; return; }
            bool toZero = completedLoops == 0 || directionFlag && (completedLoops < loops || loops == -1);
            if (t.isBackwards) toZero = !toZero;
            if (useInverse) toZero = !toZero;
            if (isBackwards && !useInverse && !prevPosIsInverse) toZero = !toZero;
            t.position = toZero ? 0 : t.duration;
        }
    }
}
