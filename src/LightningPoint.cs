/*
 * Particle group that fires once the HP falls to a stored threshold. It also exposes the layer and
 * timing values that KishinDrum copies into DrumInfo.
 */
using UnityEngine;

public class LightningPoint : MonoBehaviour
{
    [SerializeField]
    ParticleSystem[] _particles = default;
    [SerializeField]
    int _startLayer = default;
    [SerializeField]
    int _endLayer = default;
    [SerializeField]
    float _swithLayerTime = default;

    int _InvocationHp;

    public int StartLayer { get => _startLayer; }
    public int EndLayer { get => _endLayer; }
    public float SwithLayerTime { get => _swithLayerTime; }

    public void Initialize(int hp)
    {
        Stop();
        _InvocationHp = hp;
    }
    public bool Invocation(int hp)
    {
        // The comparison is inclusive. For example, threshold 50 plays at hp 50 but not at 51.
        // Every call that passes plays the particles again.
        if (_InvocationHp >= hp)
        {
            Play();
            return true;
        }
        return false;
    }

    public void Play()
    {
        foreach (var item in _particles)
        {
            item.Play();
        }
    }

    public void Stop()
    {
        foreach (var item in _particles)
        {
            item.Stop();
        }
    }

    public bool isPlay()
    {
        bool rt = false;
        foreach (var item in _particles)
        {
            // Each loop overwrites the result, so only the last particle system decides it. An
            // empty array gives false.
            rt = item.isPlaying;
        }
        return rt;
    }
}
