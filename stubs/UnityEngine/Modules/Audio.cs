// Stand-in for UnityEngine's AudioClip and AudioSource. No sound is made: a source plays its clip for
// the clip's length (or forever with loop), one-shots for theirs, and isPlaying tells whether any of
// them is still going.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Sound data is not here: a clip is a name and a length (1 s for placeholders).</summary>
    public sealed class AudioClip : Object
    {
        internal AudioClip(float length) { this.length = length; }
        private AudioClip() : this(1f) { }

        public float length { get; }
    }

    public sealed class AudioSource : Behaviour, IEngineTick, IStandInClone
    {
        float m_Volume = 1f, m_Time;
        bool m_Playing;
        List<float> m_OneShots = new List<float>();

        public AudioClip clip { get; set; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool loop { get; set; }

        public bool isPlaying => m_Playing || m_OneShots.Count > 0;

        /// <summary>Starts the clip from the beginning; nothing without a clip.</summary>
        public void Play()
        {
            if (clip == null) return;
            m_Time = 0;
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0;
            m_OneShots.Clear();
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            m_OneShots.Add(clip.length);
        }

        void IEngineTick.EngineTick(float deltaTime)
        {
            float step = deltaTime;
            for (int i = m_OneShots.Count - 1; i >= 0; i--)
                if ((m_OneShots[i] -= step) <= 0) m_OneShots.RemoveAt(i);
            if (!m_Playing) return;
            m_Time += step;
            float length = clip != null ? clip.length : 0f;
            if (m_Time < length) return;
            if (loop && length > 0) m_Time %= length;
            else { m_Playing = false; m_Time = 0; }
        }

        void IStandInClone.OnCloned() => m_OneShots = new List<float>();
    }
}
