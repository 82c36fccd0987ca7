// Stand-in for UnityEngine's yield instructions: YieldInstruction, CustomYieldInstruction,
// WaitForSeconds, WaitForSecondsRealtime, WaitUntil, WaitForEndOfFrame and AsyncOperation.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
        /// <summary>The coroutine scheduler keeps a coroutine that yielded this waiting while it is true.</summary>
        protected internal virtual bool StandInKeepWaiting => false;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    /// <summary>Waits the given number of seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>Waits the given number of seconds of real time (Time.realtimeSinceStartup).</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntilTime = -1;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntilTime < 0) m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_WaitUntilTime) return true;
                Reset();
                return false;
            }
        }

        public override void Reset() => m_WaitUntilTime = -1;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    /// <summary>Resumes the coroutine at the end of the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;

        public virtual bool isDone => m_Done;
        public bool allowSceneActivation { get; set; } = true;

        protected internal override bool StandInKeepWaiting => !isDone;

        internal static AsyncOperation Completed() => new AsyncOperation { m_Done = true, m_Progress = 1f };
    }
}
