/*
 * Fires the linked lightning when an arrow enters this trigger, unless a Barrier overlap has set
 * the lightning's invalidation flag.
 */
using UnityEngine;

public class Bolt : MonoBehaviour
{
	[SerializeField]
	private Lightning _lightning;
	[SerializeField]
	private Collider2D _collider;

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.CompareTag("Barrier"))
		{
			this._lightning.IsInvalidation = true;
		}
		// OnTriggerExit2D clears this flag when the Barrier leaves, so arrows can fire the bolt
		// again.
		if (this._lightning.IsInvalidation)
		{
			return;
		}
		if (other.tag == "Arrow")
		{
			Arrow arrow = other.GetComponent<Arrow>();
			arrow.Reset();
			this.Play();
		}
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		if (other.CompareTag("Barrier"))
		{
			this._lightning.IsInvalidation = false;
		}
	}

	public void Play()
	{
		this._lightning.Play(null);
	}
}
