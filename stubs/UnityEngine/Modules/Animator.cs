// Stand-in for UnityEngine's Animator, legacy Animation, AnimationClip, AnimatorStateInfo and
// AnimatorClipInfo. The controllers' state graphs are art and are not here: Play sets a layer's current
// state, whose normalizedTime then advances by deltaTime (clips last 1 s); triggers, bools, floats and
// ints are stored (a trigger stays set until a Play or the host consumes it). State transitions and
// animation events are the host's.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public AnimationClip() { }
        public float length { get; } = 1f;
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_Name;
        internal float m_NormalizedTime;

        public int shortNameHash => m_Name;
        public float normalizedTime => m_NormalizedTime;

        /// <summary>True for the state's name or its full path ("Base Layer.name").</summary>
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == m_FullPath || h == m_Name;
        }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        public AnimationClip clip => m_Clip;
    }

    public class Animator : Behaviour, IEngineTick, IStandInClone
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        sealed class Layer
        {
            public bool Has;
            public string State;
            public int Hash;
            public float Time; // normalized
        }

        Dictionary<int, Layer> m_Layers = new Dictionary<int, Layer>();
        List<string> m_Triggers = new List<string>();   // in the order last set
        Dictionary<string, float> m_TriggerTimes = new Dictionary<string, float>();
        Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();

        /// <summary>CRC-32 of the UTF-8 name, as Unity computes it.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            int hash = unchecked((int)~crc);
            lock (s_Names) s_Names[hash] = name;
            return hash;
        }

        static string LayerName(int layer) => layer == 0 ? "Base Layer" : "Layer" + layer;

        Layer GetLayer(int layer)
        {
            if (layer < 0) layer = 0;
            if (!m_Layers.TryGetValue(layer, out var l)) m_Layers[layer] = l = new Layer();
            return l;
        }

        // ---- states ----

        /// <summary>Makes stateName the layer's current state (layer -1: the base layer). normalizedTime
        /// -Infinity keeps the time of a state that is already playing, else starts it at 0. Clears pending triggers.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            SetState(layer, stateName, StringToHash(stateName), normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string name;
            lock (s_Names) s_Names.TryGetValue(stateNameHash, out name);
            if (name != null && name.StartsWith(LayerName(layer < 0 ? 0 : layer) + ".")) name = name.Substring(name.IndexOf('.') + 1);
            SetState(layer, name, name != null ? StringToHash(name) : stateNameHash, normalizedTime);
        }

        void SetState(int layer, string name, int hash, float normalizedTime)
        {
            var l = GetLayer(layer);
            bool same = l.Has && l.Hash == hash;
            l.Has = true;
            l.State = name;
            l.Hash = hash;
            if (!float.IsNegativeInfinity(normalizedTime)) l.Time = normalizedTime;
            else if (!same) l.Time = 0;
            m_Triggers.Clear();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var l = GetLayer(layerIndex);
            return new AnimatorStateInfo
            {
                m_Name = l.Hash,
                m_FullPath = l.State != null ? StringToHash(LayerName(layerIndex) + "." + l.State) : 0,
                m_NormalizedTime = l.Time,
            };
        }

        /// <summary>One clip: a placeholder named after the current state.</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            string state = GetLayer(layerIndex).State ?? "";
            if (!m_Clips.TryGetValue(state, out var clip) || clip == null)
                m_Clips[state] = clip = new AnimationClip { name = state };
            return new[] { new AnimatorClipInfo { m_Clip = clip } };
        }

        /// <summary>Stand-in for the host: the current state's name on that layer (null before any Play).</summary>
        public string GetCurrentStateName(int layer) => GetLayer(layer).State;

        /// <summary>Evaluates the animator now, advancing its states by deltaTime (a Play here is already current).</summary>
        public void Update(float deltaTime) => ((IEngineTick)this).EngineTick(deltaTime);

        void IEngineTick.EngineTick(float deltaTime)
        {
            foreach (var l in m_Layers.Values)
                if (l.Has) l.Time += deltaTime;
        }

        // ---- parameters ----

        public void SetTrigger(string name)
        {
            m_Triggers.Remove(name);
            m_Triggers.Add(name);
            m_TriggerTimes[name] = Time.time;
        }

        /// <summary>Stand-in for the host: whether the trigger was set, clearing it (a transition used it).</summary>
        public bool ConsumeTrigger(string name) => m_Triggers.Remove(name);

        /// <summary>Stand-in for the host: the triggers set and not yet consumed, the latest last.</summary>
        public string[] GetSetTriggers() => m_Triggers.ToArray();

        /// <summary>Stand-in for the host: the seconds since the trigger was last set.</summary>
        public float GetTriggerAge(string name) => Time.time - m_TriggerTimes[name];

        public void SetBool(string name, bool value) => m_Bools[name] = value;
        public bool GetBool(string name) => m_Triggers.Contains(name) || m_Bools.TryGetValue(name, out var v) && v;
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public void SetInteger(string name, int value) => m_Ints[name] = value;

        void IStandInClone.OnCloned()
        {
            var layers = new Dictionary<int, Layer>();
            foreach (var p in m_Layers) layers[p.Key] = new Layer { Has = p.Value.Has, State = p.Value.State, Hash = p.Value.Hash, Time = p.Value.Time };
            m_Layers = layers;
            m_Triggers = new List<string>(m_Triggers);
            m_TriggerTimes = new Dictionary<string, float>(m_TriggerTimes);
            m_Bools = new Dictionary<string, bool>(m_Bools);
            m_Floats = new Dictionary<string, float>(m_Floats);
            m_Ints = new Dictionary<string, int>(m_Ints);
            m_Clips = new Dictionary<string, AnimationClip>();
        }
    }

    /// <summary>Legacy Animation: Play starts its clip (1 s).</summary>
    public sealed class Animation : Behaviour, IEngineTick
    {
        float m_Remaining;

        public AnimationClip clip { get; set; }

        public bool Play()
        {
            m_Remaining = clip != null ? clip.length : 1f;
            return true;
        }


        void IEngineTick.EngineTick(float deltaTime) => m_Remaining -= deltaTime;
    }
}
