/*
 * Catches arrows that are not flipped. The first hit on an arrow is scored once. The arrow then
 * stops, becomes a child of the lightning and counts as damage, and the lightning is deleted when
 * Damage returns true.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
	[SerializeField]
	private Lightning _lightning;

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag == "Arrow")
		{
			Arrow arrow = other.GetComponent<Arrow>();
			if (arrow.IsFlip)
			{
				return;
			}
			if (!arrow.isHit)
			{
				arrow.isHit = true;
				SingletonMonoBehaviour<GameController>.Instance.gameScore.AddArrowHitCount();
			}
			arrow.Stop(false);
			other.transform.SetParent(this._lightning.transform);
			this._lightning.Add(arrow);
			if (this._lightning.Damage())
			{
				this._lightning.Delete();
			}
		}
	}
}
