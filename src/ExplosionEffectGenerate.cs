/*
 * Destroys its own object as soon as the attached particle system is no longer playing.
 */
using UnityEngine;

public class ExplosionEffectGenerate : MonoBehaviour {
	[SerializeField]
	ParticleSystem _particle;

	void Update ()
    {
        if (!_particle.isPlaying)
        {
            Destroy(this.gameObject);
        }
	}
}
