// Stand-in for Unity's coroutine scheduler: the first step runs inside StartCoroutine; yields of null or
// a number wait a frame, WaitForSeconds scaled time, custom instructions and AsyncOperations until done,
// WaitForEndOfFrame the end of the frame, a nested IEnumerator runs to its end, a Coroutine until it
// finishes. Coroutines stop with their behaviour's object (destroyed or deactivated).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, Frame, Seconds, EndOfFrame, Coroutine, Custom, Instruction }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_Method;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal Wait m_Wait;
        internal object m_WaitObject;
        internal int m_WaitFrame;
        internal float m_WaitUntil;
        internal bool m_Done;
        internal bool m_Stopped;
        internal List<Coroutine> m_Waiters;

        internal Coroutine() { }

        internal bool Over => m_Done || m_Stopped;

        protected internal override bool StandInKeepWaiting => !m_Done;
    }

    internal static class Scheduler
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Reset() => running.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            // A null routine logs an error and gives null in this stub, whereas Unity's
            // StartCoroutine throws a NullReferenceException.
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_Method = method };
            c.m_Stack.Push(routine);
            running.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.m_Wait = Coroutine.Wait.None;
            while (!c.Over)
            {
                var top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.Over) return;
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                if (!BeginWait(c, top.Current)) return;
            }
        }

        /// <summary>Records what the coroutine waits for; true when it can go on at once.</summary>
        static bool BeginWait(Coroutine c, object y)
        {
            c.m_WaitFrame = Time.frameCount;
            c.m_WaitObject = y;
            switch (y)
            {
                case WaitForSeconds w:
                    c.m_Wait = Coroutine.Wait.Seconds;
                    c.m_WaitUntil = Time.time + w.m_Seconds;
                    return false;
                case WaitForEndOfFrame:
                    c.m_Wait = Coroutine.Wait.EndOfFrame;
                    return false;
                case Coroutine other:
                    if (other.m_Done) return true;
                    (other.m_Waiters ??= new List<Coroutine>()).Add(c);
                    c.m_Wait = Coroutine.Wait.Coroutine;
                    return false;
                case CustomYieldInstruction custom:
                    c.m_Wait = Coroutine.Wait.Custom;
                    return !KeepWaiting(c, custom);
                case YieldInstruction instruction:
                    c.m_Wait = Coroutine.Wait.Instruction;
                    return !KeepWaiting(c, instruction);
                case IEnumerator nested:
                    c.m_Stack.Push(nested);
                    return true;
                default:
                    c.m_Wait = Coroutine.Wait.Frame;
                    return false;
            }
        }

        static bool KeepWaiting(Coroutine c, object instruction)
        {
            try { return instruction is CustomYieldInstruction custom ? custom.keepWaiting : ((YieldInstruction)instruction).StandInKeepWaiting; }
            catch (Exception e) { Debug.LogException(e); c.m_Stopped = true; return true; }
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            if (c.m_Waiters == null) return;
            foreach (var w in c.m_Waiters.ToArray())
                if (!w.Over && w.m_Wait == Coroutine.Wait.Coroutine && w.m_WaitObject == c && w.m_Owner) Step(w);
        }

        /// <summary>Resumes the coroutines whose wait is over (after Update).</summary>
        internal static void RunFrame()
        {
            foreach (var c in running.ToArray())
            {
                if (c.Over) continue;
                if (!c.m_Owner) { c.m_Stopped = true; continue; }
                bool ready = c.m_Wait switch
                {
                    Coroutine.Wait.Frame => Time.frameCount > c.m_WaitFrame,
                    Coroutine.Wait.Seconds => Time.frameCount > c.m_WaitFrame && Time.time >= c.m_WaitUntil,
                    Coroutine.Wait.Custom or Coroutine.Wait.Instruction => !KeepWaiting(c, c.m_WaitObject) && !c.Over,
                    _ => false,
                };
                if (ready) Step(c);
            }
            running.RemoveAll(c => c.Over);
        }

        /// <summary>Resumes the coroutines waiting for the end of the frame.</summary>
        internal static void RunEndOfFrame()
        {
            foreach (var c in running.ToArray())
                if (!c.Over && c.m_Wait == Coroutine.Wait.EndOfFrame && c.m_Owner) Step(c);
            running.RemoveAll(c => c.Over);
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in running)
                if (!c.Over && ReferenceEquals(c.m_Owner, owner) && match(c)) c.m_Stopped = true;
        }

        internal static void StopAll(MonoBehaviour owner) => Stop(owner, _ => true);
    }
}
