/*
 * Drives a bow arrow through its whole life. Shot gives its Rigidbody2D an impulse and plays skill
 * particles. While it flies, Update turns it along its velocity and resets it once it passes set
 * screen bounds, and Stop freezes it where it ends up. A stopped arrow waits eraseArrowWaitTime,
 * then fades over eraseArrowFadeTime, and then Reset hides it and reattaches it to parent. Flip
 * knocks the arrow away from a given transform and spins it with a tween. StopGameTime and
 * ReStartGameTime save and restore its motion, tween and particles around a game-wide pause.
 */
using UnityEngine;
using DG.Tweening;
using AC.Player;

/// <summary>
/// スキルで使用される矢に関するスクリプト
/// </summary>
public class Arrow : MonoBehaviour {

  /// <summary>
  /// Seconds a stopped arrow stays fully visible before fading starts; Fade compares the
  /// accumulated resetTime against it.
  /// </summary>
  [SerializeField, Header("設定用変数")]
  float eraseArrowWaitTime = 5f;
  /// <summary>
  /// Seconds of fade-out, also used as the divisor in Fade's alpha formula.
  /// </summary>
  [SerializeField]
  float eraseArrowFadeTime = 1f;

	/// <summary>
	/// Whole turns used to build Flip's random spin range: with 2 the target angle falls between
	/// 570 and 629 degrees.
	/// </summary>
	[SerializeField]
	int flipRotateCount = 2;

  /// <summary>
  /// World position of the viewport's top-right corner, read once in Start; Update resets the arrow
  /// within 3 units of the right or top edge it marks.
  /// </summary>
  Vector3 upperRightVec;
  [SerializeField]
  Rigidbody2D rd;
  [SerializeField]
  SpriteRenderer srArrow;
  [SerializeField]
  BoxCollider2D colBoxCollider2D;
  [SerializeField]
  Transform parent;
  [SerializeField]
  ParticleSystem psArrowTranscendence;
  [SerializeField]
  ParticleSystem psArrowDiffusion;
  [SerializeField]
  ParticleSystem psArrowFiring;
  [SerializeField]
  ParticleSystem psArrowThrough;

  [SerializeField, Header("確認用変数")]
  bool isShot;
  [SerializeField]
  public bool isHit;
  [SerializeField]
  public BowType bowType;
  [SerializeField]
  public int attack;

  /// <summary>
  /// Two-phase erase timer read by Fade: Stop raises the wait flag, the fade flag takes over once
  /// the wait time passes, and Reset clears both flags and their times.
  /// </summary>
  bool isResetWait;
  bool isResetFade;
  float resetTime;
  float resetFadeTime;
  /// <summary>
  /// Set by Stop; ReStartGameTime leaves a grounded arrow kinematic.
  /// </summary>
  bool isGround;
  bool isFlip;

  /// <summary>
  /// Velocity and kinematic flag saved by StopGameTime so ReStartGameTime can put them back.
  /// </summary>
  Vector2 stopVelocity;
  bool isBeforeKinematic;

  public bool IsFlip{
    get { return this.isFlip; }
  }

  // Use this for initialization
  void Start () {
    this.upperRightVec = Camera.main.ViewportToWorldPoint (new Vector3 (1, 1, 0));
  }

  // Update is called once per frame
  void Update () {
    //ゲームタイムストップ
    if (SingletonMonoBehaviour<GameController>.Instance.IsTimeStop)
    {
      return;
    }

    // Fade runs before the isShot check so stopped arrows still count down; both are skipped
    // during time stop, which holds the erase timer where it is.
    this.Fade();
    if (!this.isShot) {
      return;
    }

    // The arrow is re-rotated every frame to the angle Calculation.GetAngle gives from
    // Vector2.right to its current velocity.
    Vector2 velocity = this.rd.GetPointVelocity ((Vector2)this.rd.transform.position);
    base.transform.eulerAngles = new Vector3 (0.0f, 0.0f, Calculation.GetAngle (Vector2.right, velocity));

		// Passing the right edge, the top edge or falling below y -20 sends the arrow straight to
		// Reset with no fade.
		if(base.transform.position.x > upperRightVec.x - 3f){
			this.Reset();
		}

		if (base.transform.position.y < -20)
		{
			this.Reset();
		}

    if(base.transform.position.y > upperRightVec.y - 3f){
			this.Reset();
    }
  }

  /// <summary>
  /// isShot is set before PlayArrowEffect, which returns early when it is false. The body becomes
  /// dynamic with gravity scale 1 and gets one impulse of direction times speed, so a unit
  /// direction at speed 20 starts it at 20 divided by its mass.
  /// </summary>
  public void Shot(Vector2 direction, float speed, int attack, BowType bowType){
    this.attack = attack;
    this.bowType = bowType;
    this.colBoxCollider2D.enabled = true;
    this.enabled = true;
    this.isShot = true;
    if(!this.gameObject.activeSelf){
      this.gameObject.SetActive(true);
    }
    this.rd.isKinematic = false;
    this.rd.AddForce(direction * speed, ForceMode2D.Impulse);
    this.rd.gravityScale = 1f;
    this.PlayArrowEffect(bowType);
  }

  public void Reset(){
    // Stop first: it starts the stopped arrow's wait, which a reset arrow must not keep.
    this.Stop();
		this.isResetFade = false;
		this.isResetWait = false;
		this.resetFadeTime = 0;
		this.resetTime = 0;
    this.isGround = false;
    this.isFlip = false;
    this.srArrow.color = Color.white;
    this.transform.SetParent(this.parent);
    this.transform.Reset(true);
    this.enabled = false;
    this.gameObject.SetActive(false);
  }

	public void SetParent(Transform parent)
	{
		this.parent = parent;
	}

  /// <summary>
  /// Reset leaves this component disabled, so the shown arrow is visible but not steered until Shot
  /// enables it.
  /// </summary>
  public void Display(){
    this.Reset();
    this.gameObject.SetActive(true);
  }

  /// <summary>
  /// Places the arrow moveDist units back along its parent's local x axis, e.g. 0.5 puts it at
  /// local x -0.5.
  /// </summary>
  public void Pull(float moveDist){
    this.transform.localPosition = new Vector3(-moveDist,0,0);
  }

  /// <summary>
  /// Freezes the body, disables the collider so it can't register more hits, and starts the erase
  /// wait that Fade counts.
  /// </summary>
  public void Stop(bool isGround = false){
    this.isResetWait = true;
    this.colBoxCollider2D.enabled = false;
    this.rd.isKinematic = true;
    this.rd.velocity = Vector3.zero;
    this.rd.angularVelocity = 0;
    this.isShot = false;
    this.isHit = false;
    this.isGround = isGround;
    this.StopArrowEffects();
  }

  void Fade(){
    if(this.isResetFade){
      this.resetFadeTime = this.resetFadeTime + Time.deltaTime;
      // Alpha falls linearly: with a fade time of 1, alpha is 0.75 after 0.25 s, and the arrow
      // resets on the first frame past the fade time.
      this.srArrow.color = new Color (1, 1, 1, 1 - (this.resetFadeTime / this.eraseArrowFadeTime));
      if(this.resetFadeTime > this.eraseArrowFadeTime){
        this.Reset();
      }
    } else if(this.isResetWait){
			this.resetTime = this.resetTime + Time.deltaTime;
      if(this.resetTime > this.eraseArrowWaitTime){
        this.isResetFade = true;
      }
    }
  }

	public void Flip(Transform tr)
	{
		// Only the first call acts until Reset clears isFlip. The push is the vector from tr to
		// the arrow, so it grows stronger with their distance.
		if(this.isFlip){return;}
		this.isFlip = true;
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_bow_Shed", 0);
    this.StopArrowEffects();
		this.rd.velocity = Vector3.zero;
	  Vector3 attackPosition = this.transform.position - tr.position;
	  this.rd.AddForce(attackPosition, ForceMode2D.Impulse);

		//軌道->軌道の範囲外になるまでのフレーム数
		var frame = 0;
		//回転時間
		var rotateTime = 0f;
		// Steps time by 0.1 s until y0 + vy t - 0.5 g t squared drops below -10, taking vy from
		// the push's y and g from Physics.gravity. With vy 0, y0 0 and g 9.81, y is -9.61 at t 1.4
		// and -11.04 at t 1.5, so the spin lasts 1.5 s.
		while (true)
		{
			rotateTime = frame * 0.1f;
			var result = ((attackPosition.y * rotateTime) - (0.5f * -Physics.gravity.y * Mathf.Pow(rotateTime, 2))) + this.transform.position.y;
			if (result < -10)
			{
				break;
			}
			frame++;
		}
		// The int overload of Random.Range excludes its maximum. FastBeyond360 keeps the full
		// turns and Linear keeps the spin even. Clearing isShot stops Update from overwriting this
		// rotation.
		this.transform.DOLocalRotate(new Vector3(0, 0, Random.Range(360 * flipRotateCount - 150, 360 * flipRotateCount - 90)), rotateTime, RotateMode.FastBeyond360).SetEase(Ease.Linear);
		this.isShot = false;
	}

  /// <summary>
  /// Only a flipping arrow has a tween to pause. Particles are paused rather than stopped, so
  /// ReStartGameTime can resume them.
  /// </summary>
  public void StopGameTime(){
    if(this.isFlip){ this.transform.DOPause(); }
    this.stopVelocity = this.rd.velocity;
    this.rd.velocity = Vector2.zero;
    this.isBeforeKinematic = this.rd.isKinematic;
    this.rd.isKinematic = true;
    this.StopArrowEffects(true);
  }

  public void ReStartGameTime(){
    if(this.isFlip){ this.transform.DOPlay(); }
    // The arrow stays kinematic if it was kinematic before the pause or has landed.
    if(!this.isBeforeKinematic && !this.isGround) { this.rd.isKinematic = false; }
    this.rd.velocity = this.stopVelocity;
    this.stopVelocity = Vector2.zero;
    this.PlayArrowEffect(this.bowType);
  }

  /// <summary>
  /// Each bow type plays its matching systems, and combined types play two. NOMAL and any unlisted
  /// value play none.
  /// </summary>
  void PlayArrowEffect(BowType bowType){
    if(!this.isShot){
      return;
    }
    switch(bowType){
      case BowType.NOMAL:
        break;
      case BowType.THROUGH:
        this.psArrowThrough.Play();
        break;
      case BowType.DIFFUSION:
        this.psArrowDiffusion.Play();
        break;
      case BowType.CONTINUOUS:
        this.psArrowFiring.Play();
        break;
      case BowType.HIGH_DIFFUSION:
        this.psArrowDiffusion.Play();
        break;
      case BowType.HIGH_CONTINUOS:
        this.psArrowFiring.Play();
        break;
      case BowType.THROUGH_CONTINUOS:
        this.psArrowThrough.Play();
        this.psArrowFiring.Play();
        break;
      case BowType.DIFFUSION_THROUGH:
        this.psArrowDiffusion.Play();
        this.psArrowThrough.Play();
        break;
      case BowType.DIFFUSION_CONTINUOS:
        this.psArrowDiffusion.Play();
        this.psArrowFiring.Play();
        break;
      case BowType.SUPER_DIFFUSION:
        this.psArrowDiffusion.Play();
        break;
      case BowType.TRANSCEDENCE:
        this.psArrowTranscendence.Play();
        break;
    }
  }

  void StopArrowEffects(bool isPause = false){
    if(isPause){
      this.psArrowTranscendence.Pause();
      this.psArrowDiffusion.Pause();
      this.psArrowFiring.Pause();
      this.psArrowThrough.Pause();
    } else {
      this.psArrowTranscendence.Stop();
      this.psArrowDiffusion.Stop();
      this.psArrowFiring.Stop();
      this.psArrowThrough.Stop();
    }
  }

  void OnDestroy(){
    this.rd = null;
    this.srArrow = null;
    this.colBoxCollider2D = null;
    this.parent = null;

    this.psArrowTranscendence = null;
    this.psArrowDiffusion = null;
    this.psArrowFiring = null;
    this.psArrowThrough = null;
  }
}
