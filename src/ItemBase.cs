/*
 * A thrown boss item with a timed life. Initialize detaches it from its pool parent, resets
 * physics and starts a coroutine that enables the collider after a delay. ParentUpdate, called
 * each frame by subclasses, starts a half-second fade once _deleteTime has passed. An arrow
 * deletes the item at once, and Barrier contact starts the fade. Explosion and Patron triggers
 * give it an impulse along the line from the item toward the other collider. DeleteItem returns it
 * to its parent, deactivates it and removes it from the boss's item list, and both coroutine
 * timers pause during time stop.
 */
using System.Collections;
using UnityEngine;

public class ItemBase : MonoBehaviour
{
	private const float REQUIRED_DELETE_TIME = 0.5f;
	[SerializeField]
	protected Rigidbody2D _rb2D;
	[SerializeField]
	private Collider2D _collider;
	[SerializeField]
	protected SpriteRenderer _itemSprite;
	[SerializeField]
	protected Boss _boss;
	[SerializeField]
	private float _onActiveTime;
	[SerializeField]
	private float _deleteTime;
	private Transform _parent;
	private float _currentTime;
	private bool _isDelete;

	public Rigidbody2D Rd2D
	{
		get
		{
			return this._rb2D;
		}
	}

	public bool isBossDeath
	{
		get
		{
			// True once the owning boss has reached DEAD.
			return this._boss.CurrentState == Boss.State.DEAD;
		}
	}

	public bool IsDelete
	{
		get
		{
			return this._isDelete;
		}
	}

	protected IEnumerator OnActiveColliderCoroutine(float waittime)
	{
		float currenttime = 0f;
		while (waittime > currenttime)
		{
			if (!SingletonMonoBehaviour<GameController>.Instance.IsTimeStop)
			{
				currenttime += Time.deltaTime;
			}
			// Each loop waits one frame, and frames during time stop are not counted, so the delay
			// is measured in game time.
			yield return 0;
		}
		this._collider.enabled = true;
		yield break;
	}

	private IEnumerator DeleteItemCoroutine()
	{
		float currenttime = 0f;
		while (REQUIRED_DELETE_TIME > currenttime)
		{
			if (!SingletonMonoBehaviour<GameController>.Instance.IsTimeStop)
			{
				currenttime += Time.deltaTime;
				float enough = currenttime / REQUIRED_DELETE_TIME;
				// Fades from white to transparent; at 0.25 s elapsed the lerp factor is 0.5.
				this._itemSprite.color = Color.Lerp(Color.white, TALLENEX.Color.ACColor.transparent, enough);
			}
			yield return 0;
		}
		this.DeleteItem();
		yield break;
	}

	protected void ParentUpdate()
	{
		this._currentTime += Time.deltaTime;
		// Once expired, this check is true on every call; KappaItem stops calling once IsDelete is
		// set, so the fade starts only once.
		if (this._currentTime > this._deleteTime)
		{
			this._isDelete = true;
			base.StartCoroutine(this.DeleteItemCoroutine());
		}
	}

	public virtual void Initialize(float activetime = 0f)
	{
		this._rb2D.velocity = Vector2.zero;
		this._collider.enabled = false;
		this._currentTime = 0f;
		this._isDelete = false;
		// When no boss is assigned, it is found two levels up the pool hierarchy, which requires
		// the item to still be attached.
		if (this._boss == null)
		{
			this._boss = base.transform.parent.parent.GetComponent<Boss>();
		}
		// The pool parent is saved so DeleteItem can return the item to it.
		this._parent = base.transform.parent;
		base.transform.SetParent(null);
		base.gameObject.tag = "BossItem";
		this._rb2D.gravityScale = 1f;
		this.SetColor(Color.white);
		float waittime = this._onActiveTime;
		// A positive activetime replaces the serialized delay; zero or a negative value keeps
		// _onActiveTime.
		if (activetime > 0f)
		{
			waittime = activetime;
		}
		base.StartCoroutine(this.OnActiveColliderCoroutine(waittime));
	}

	public virtual void DeleteItem()
	{
		// Stops the fade and collider coroutines before the item is deactivated.
		base.StopAllCoroutines();
		base.transform.SetParent(this._parent);
		base.gameObject.SetActive(false);
		this._boss.RemoveItemList(base.gameObject);
	}

	protected void RelayOnCollisionEnter2D(Collision2D other)
	{
		if (other.gameObject.CompareTag("Barrier"))
		{
			this._isDelete = true;
			base.StartCoroutine(this.DeleteItemCoroutine());
		}
	}

	protected void RelayOnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.CompareTag("Arrow"))
		{
			Arrow arrow = other.gameObject.GetComponent<Arrow>();
			if (arrow.IsFlip)
			{
				return;
			}
			// Piercing bow types pass through and other arrows are reset; the item is deleted in
			// both cases.
			if (arrow.bowType != BowType.THROUGH && arrow.bowType != BowType.DIFFUSION_THROUGH && arrow.bowType != BowType.THROUGH_CONTINUOS && arrow.bowType != BowType.TRANSCEDENCE)
			{
				arrow.Reset();
			}
			this.DeleteItem();
		}
		else if (other.gameObject.CompareTag("Explosion"))
		{
			Explosion explosion = other.gameObject.GetComponent<Explosion>();
			this._rb2D.velocity = Vector2.zero;
			// The direction runs from the item toward the explosion's position and is normalized,
			// so the impulse size equals the explosion's _velocity.
			Vector2 direction = other.transform.position - base.transform.position;
			float angle = Mathf.Atan2(direction.y, direction.x);
			Vector2 velocitydirection = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)).normalized;
			this._rb2D.AddForce(velocitydirection * explosion._velocity, ForceMode2D.Impulse);
		}
		else if (other.gameObject.CompareTag("Patron"))
		{
			Explosion explosion = other.gameObject.GetComponent<Explosion>();
			this._rb2D.velocity = Vector2.zero;
			Vector2 direction = other.transform.position - base.transform.position;
			float angle = Mathf.Atan2(direction.y, direction.x);
			Vector2 velocitydirection = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)).normalized;
			this._rb2D.AddForce(velocitydirection * explosion._velocity, ForceMode2D.Impulse);
			this._isDelete = true;
			// Coroutines cannot start on an inactive object, so the fade starts only if the item
			// is still active.
			if (base.gameObject.activeSelf)
			{
				base.StartCoroutine(this.DeleteItemCoroutine());
			}
		}
	}

	public void LookAt(Vector3 target)
	{
		float angle = Mathf.Atan2(target.y - base.transform.position.y, target.x - base.transform.position.x);
		// Adds 90° to the direction's angle; a target straight to the right (angle 0) gives a 90°
		// rotation.
		Quaternion rotation = Quaternion.Euler(new Vector3(0f, 0f, angle * Mathf.Rad2Deg + 90f));
		this._itemSprite.transform.rotation = rotation;
	}

	public void SetColor(Color color)
	{
		this._itemSprite.color = color;
	}

	private Vector2 stopVelocity;

	public void StopGameTime(bool isContinue)
	{
		// A continue removes the item outright. Other stops save its velocity and freeze the body
		// as kinematic until ReStartGameTime restores it.
		if (isContinue)
		{
			DeleteItem();
			return;
		}
		stopVelocity = _rb2D.velocity;
		_rb2D.velocity = Vector2.zero;
		_rb2D.isKinematic = true;
	}

	public void ReStartGameTime()
	{
		_rb2D.isKinematic = false;
		_rb2D.velocity = stopVelocity;
		stopVelocity = Vector2.zero;
	}
}
