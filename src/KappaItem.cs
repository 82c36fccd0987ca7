/*
 * A spinning boss item: each frame outside time stop it runs the base lifetime check and rotates
 * its sprite, and it ignores collisions once deletion has begun.
 */
using UnityEngine;

public class KappaItem : ItemBase
{
	[SerializeField]
	private float _rotateSpeed;

	private void Update()
	{
		if (SingletonMonoBehaviour<GameController>.Instance.IsTimeStop || this.IsDelete)
		{
			return;
		}
		base.ParentUpdate();
		this._itemSprite.transform.Rotate(0f, 0f, this._rotateSpeed * Time.timeScale);
	}

	private void OnCollisionEnter2D(Collision2D other)
	{
		if (this.IsDelete)
		{
			return;
		}
		base.RelayOnCollisionEnter2D(other);
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (this.IsDelete)
		{
			return;
		}
		base.RelayOnTriggerEnter2D(other);
	}
}
