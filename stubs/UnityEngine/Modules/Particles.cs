// Stand-in for UnityEngine's ParticleSystem and ParticleSystemRenderer. No particles are simulated: a
// system has a play state (playing, paused, stopped); playing lasts duration (1 s unless set) and then
// stops by itself unless loop; playOnAwake (on by default) starts it each time its object becomes active.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystemRenderer : Renderer { }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component, IEngineTick
    {
        bool m_Playing, m_Paused;
        float m_Time;
        int m_LastSeenActiveFrame = int.MinValue;

        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public float duration { get; set; } = 1f;

        public bool isPlaying { get { Awaken(); return m_Playing && !m_Paused; } }
        public bool isPaused { get { Awaken(); return m_Paused; } }

        /// <summary>Notes that the object is active now; when it was not seen active at the last engine tick
        /// (it was created or re-activated since), playOnAwake starts the system.</summary>
        void Awaken()
        {
            var go = gameObject;
            if (go == null || !go.activeInHierarchy) return;
            int frame = Time.frameCount;
            int lastTick = Physics2D.LastStepFrame == frame ? frame : frame - 1;
            bool newlyActive = m_LastSeenActiveFrame < lastTick;
            m_LastSeenActiveFrame = frame;
            if (newlyActive && playOnAwake) { m_Playing = true; m_Paused = false; m_Time = 0; }
        }

        IEnumerable<ParticleSystem> Targets(bool withChildren) =>
            withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Targets(withChildren)) p.DoPlay(); }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (var p in Targets(withChildren)) p.DoPause(); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (var p in Targets(withChildren)) p.DoStop(); }
        public void Clear() => Clear(true);
        /// <summary>Removes the particles; with none simulated, the play state stays as it is.</summary>
        public void Clear(bool withChildren) { foreach (var p in Targets(withChildren)) p.Awaken(); }

        void DoPlay()
        {
            Awaken();
            if (!m_Playing) m_Time = 0;
            m_Playing = true;
            m_Paused = false;
        }

        void DoPause()
        {
            Awaken();
            if (m_Playing) m_Paused = true;
        }

        void DoStop()
        {
            Awaken();
            m_Playing = m_Paused = false;
            m_Time = 0;
        }

        void IEngineTick.EngineTick(float deltaTime)
        {
            Awaken();
            if (!m_Playing || m_Paused) return;
            m_Time += deltaTime;
            if (m_Time < duration) return;
            if (loop) m_Time %= Mathf.Max(duration, 1e-4f);
            else m_Playing = false;
        }
    }
}
