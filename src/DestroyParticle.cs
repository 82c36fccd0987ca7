/*
 * Destroys its GameObject on the first frame in which none of the particle systems found under it
 * at Start is still playing; with none found, it is destroyed on the first Update.
 */
using UnityEngine;


/// <summary>
/// パーティクル削除クラス
/// </summary>
public class DestroyParticle : MonoBehaviour
{
	private ParticleSystem[] _particles;

	// Use this for initialization
	void Start()
	{
		_particles = System.Array.FindAll(GetComponentsInChildren<ParticleSystem>(), particle => particle);
	}

	// Update is called once per frame
	void Update()
	{
		foreach(var particle in _particles)
		{
			if(particle.isPlaying)
			{
				return;
			}
		}

		//オブジェクトを削除
		Destroy(gameObject);
	}
}
