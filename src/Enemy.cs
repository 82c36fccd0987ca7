/*
 * Drives one pooled enemy through a state machine. Initialize loads master data into EnemyStatus,
 * picks a target, starts the per-id animation and enters ENTRY, where an entry command runs. While
 * time is not stopped, Update ticks the machine. Hits from arrows, explosions, obstacles, shells
 * and shikigami attacks go to TakeDamage, which sends the enemy to WAIT (a pause, then MOVE toward
 * the target) or, at zero HP, to PREDEAD. PREDEAD and ATTACK both run the dead command chosen by
 * enemy type. DEAD hands the object to its WaveController or deactivates it, and StopGameTime and
 * ReStartGameTime freeze and resume movement and animation.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// エネミークラス
/// </summary>
public class Enemy : MonoBehaviour
{
    /// <summary>
    /// Resources path of the smoke prefab: non-turtles spawn it in PreDeadStart, turtles in
    /// DeadStart.
    /// </summary>
    const string SMOKEPATH = "Prefabs/Smoke";
    /// <summary>
    /// ENTRY, PREDEAD, ATTACK and DEAD block the collision handlers and TakeDamage, so only MOVE,
    /// WAIT and IDLE take hits from contacts.
    /// </summary>
    public enum EnemyState
    {
        PREDEAD = 1,    // 死ぬ前
        DEAD,   // 死亡
        ENTRY,  // 登場  
        ATTACK, // 巫女攻撃
        MOVE,   // 移動
        WAIT,   // 待機
        IDLE,
    }

    [SerializeField]
    EnemyStatus _status;
    public EnemyStatus Status { get { return _status; } }

    [SerializeField]
    Movable _movable;
    public Movable movable { get { return _movable; } }

    [SerializeField]
    Animator _animator;

    [SerializeField]
    SpriteRenderer _enemyRenderer;
    public SpriteRenderer EnemyRenderer { get { return _enemyRenderer; } private set { } }

    [SerializeField]
    SpriteRenderer _subEnemyRenderer;
    public SpriteRenderer SubENemyRenderer { get { return _subEnemyRenderer; } }

    [SerializeField]
    Collider2D _charachterCollider;
    /// <summary>
    /// Expects the assigned collider to be a CapsuleCollider2D; with any other type the as-cast
    /// gives null and reading size throws.
    /// </summary>
    public Vector2 CharaColliderSize { get { var capcsule = _charachterCollider as CapsuleCollider2D; return capcsule.size; } }

    [SerializeField]
    ParticleSystem _psHitEffect;
    [SerializeField]
    ParticleSystem _psRareEffect;

    [SerializeField]
    Transform _target;
    public Transform Target { get { return _target; } }

    /// <summary>
    /// Master ID set in Initialize; it names the layer-1 animation state "Enemy@&lt;id&gt;", is
    /// reported on a kill, and ids of 12 or more switch the rare particle effect on and off.
    /// </summary>
    [SerializeField]
    int enemyId;

    /// <summary>
    /// Seconds spent frozen in WAIT after a hit that does not kill, before returning to MOVE.
    /// </summary>
    [SerializeField]
    float _returnTime;

    /// <summary>
    /// Indexed by the AppearanceType value in EntryStart, so the array order must follow that enum:
    /// NORMAL, FLASH, DIG.
    /// </summary>
    [SerializeField]
    EnemyCommandBace[] _entryCommands;
    /// <summary>
    /// Indexed by the EnemyType value in PreDeadStart and AttackStart; BOSS has value 10, so an
    /// enemy of that type needs at least 11 entries here.
    /// </summary>
    [SerializeField]
    EnemyCommandBace[] _deadCommands;
    EnemyCommandBace _choiceEntryCommand;
    EnemyCommandBace _choiceDeadCommand;

    StateMachine<EnemyState> _enemyState = new StateMachine<EnemyState>();
    public StateMachine<EnemyState> State { get { return _enemyState; } }

    /// <summary>
    /// Parent the object had before Initialize moved it; DeadStart puts it back so DeadUpdate can
    /// find the WaveController there.
    /// </summary>
    Transform _parent;

    /// <summary>
    /// Animator position saved by StopAnimation and replayed by ReStartAnimation: layer-0
    /// normalized time and state hash, then layer-1 normalized time.
    /// </summary>
    float _baseLayerTime;
    float _animationLayerTime;
    int _baseNameHash;

    /// <summary>
    /// Shared timer: WAIT counts it toward _returnTime, and a turtle in PREDEAD counts it toward
    /// 0.5 seconds.
    /// </summary>
    float _currentTime;

    /// <summary>
    /// _isExplision, _isShell and _isDead are set together when HP reaches zero and are cleared
    /// only by Initialize.
    /// </summary>
    bool _isExplision;
    public bool IsExplision { get { return _isExplision; } }

    bool _isShell;
    public bool IsShell { get { return _isShell; } }

    /// <summary>
    /// _isDead and _isShot both make OnTriggerEnter2D ignore everything; an arrow that hits during
    /// PREDEAD sets _isShot.
    /// </summary>
    bool _isDead;
    bool _isShot;

    public bool IsShot
    {
        get { return _isShot; }
        set { _isShot = value; }
    }

    /// <summary>
    /// Arrows stuck in the enemy and parented to its sprite; entering PREDEAD or ATTACK resets them
    /// and clears the list.
    /// </summary>
    List<Arrow> _arrowList = new List<Arrow>();

    /// <summary>
    /// True when spawned by a wave; it decides whether a kill gives score and whether DEAD releases
    /// to the WaveController or only deactivates.
    /// </summary>
    bool _inWave;

    /// <summary>
    /// Each state is registered once per object and keeps its handlers across pool reuse; IDLE has
    /// no handlers.
    /// </summary>
    private void Awake()
    {
        _enemyState.Add(EnemyState.ATTACK, AttackStart, AttackUpdate, AttackEnd);
        _enemyState.Add(EnemyState.PREDEAD, PreDeadStart, PreDeadUpdate, PreDeadEnd);
        _enemyState.Add(EnemyState.DEAD, DeadStart, DeadUpdate);
        _enemyState.Add(EnemyState.ENTRY, EntryStart, EntryUpdate, EntryEnd);
        _enemyState.Add(EnemyState.IDLE);
        _enemyState.Add(EnemyState.MOVE, MoveStart, MoveUpdate);
        _enemyState.Add(EnemyState.WAIT, WaitStart, WaitUpdate);
    }

    private void Update()
    {
        // A time stop pauses only the machine tick; the collider checks below still run every
        // frame.
        if (!SingletonMonoBehaviour<GameController>.Instance.IsTimeStop) _enemyState.Update();
        // The collider is kept off on every frame of ENTRY and of a non-turtle PREDEAD, and
        // MoveStart turns it back on. A turtle in PREDEAD keeps its collider so it can still be
        // hit.
        if (_enemyState.GetCurrentState() == EnemyState.ENTRY)
        {
            _charachterCollider.enabled = false;
        }
        if (_enemyState.GetCurrentState() == EnemyState.PREDEAD && _status.enemyType != EnemyStatus.EnemyType.TURTLE)
        {
            _charachterCollider.enabled = false;
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        EnemyState enemyState = _enemyState.GetCurrentState();
        if (enemyState == EnemyState.ENTRY
          || EnemyState.PREDEAD == enemyState
          || EnemyState.ATTACK == enemyState
          || EnemyState.DEAD == enemyState) return;
        // 矢印フリップから接触
        if (other.gameObject.CompareTag("Obstacle") && !this.gameObject.CompareTag("Obstacle"))
        {
            // Deals the stage collision damage once, then retags this enemy as Obstacle. The tag
            // check above then skips repeat hits, and other enemies it touches take collision
            // damage in turn; MoveStart restores the Enemy tag.
            TakeDamage(SingletonMonoBehaviour<StageManager>.Instance.CollisionDamage);
            movable.KnockBack(other.gameObject.transform.position, -3.0f);
            this.gameObject.tag = "Obstacle";
        }
    }

    private void OnCollisionExit2D(Collision2D other)
    {
        EnemyState enemyState = _enemyState.GetCurrentState();
        if (enemyState == EnemyState.ENTRY
          || EnemyState.PREDEAD == enemyState
          || EnemyState.ATTACK == enemyState
          || EnemyState.DEAD == enemyState) return;
        // 護符接触
        if (other.gameObject.CompareTag("Shell") && !this.gameObject.CompareTag("PreShell"))
        {
            // Damage equal to current HP brings HP to zero, so touching a Shell sends the enemy to
            // PREDEAD; an enemy tagged PreShell is skipped.
            TakeDamage(_status.Hp);
            movable.KnockBack(other.gameObject.transform.position, -1f);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        EnemyState enemyState = _enemyState.GetCurrentState();

        int damage = 0;

        if (_isDead || _isShot) return;

        if (enemyState == EnemyState.ENTRY
            || enemyState == EnemyState.DEAD
            || enemyState == EnemyState.ATTACK) return;
        // A turtle in PREDEAD still takes arrow triggers, but only to set _isShot below, never for
        // damage.
        if (enemyState == EnemyState.PREDEAD && _status.enemyType != EnemyStatus.EnemyType.TURTLE) return;

        if (other.tag == "Arrow")
        {
            var arrow = other.GetComponent<Arrow>();
            // A flipped arrow is ignored here entirely: no sound, no hit count and no damage.
            if (arrow.IsFlip) { return; }
            // isHit lets each arrow add to the hit tally once, even if it touches several enemies.
            if (!arrow.isHit)
            {
                arrow.isHit = true;
                SingletonMonoBehaviour<GameController>.Instance.gameScore.AddArrowHitCount();
            }

            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_enemy_hit");

            // The piercing bow types fly on. Every other type stops, is parented to the sprite so
            // it moves with the enemy, and is listed for reset on death.
            if (arrow.bowType != BowType.THROUGH && arrow.bowType != BowType.DIFFUSION_THROUGH && arrow.bowType != BowType.THROUGH_CONTINUOS && arrow.bowType != BowType.TRANSCEDENCE)
            {
                arrow.Stop(false);
                other.transform.SetParent(_enemyRenderer.transform);
                _arrowList.Add(arrow);
            }
            if (enemyState == EnemyState.PREDEAD)
            {
                _isShot = true;
            }
            else
            {
                damage = arrow.attack;
                movable.KnockBack(other.transform.position, -1);
            }
        }
        else if (other.tag == "Explosion")
        {
            var explosion = other.GetComponent<Explosion>();
            // A positive explosion damage kills outright by dealing current HP. Otherwise the
            // explosion's own damage value is dealt, with knockback by its velocity, and the enemy
            // becomes an Obstacle.
            if (explosion._damage > 0)
            {
                TakeDamage(_status.Hp);
            }
            else
            {
                TakeDamage((int)explosion._damage);
                movable.KnockBack(other.gameObject.transform.position, explosion._velocity);
                this.gameObject.tag = "Obstacle";
            }

        }
        // 下位パタンの矢のすり抜け時
        else if (other.tag == "Patron")
        {
            // Patron triggers only push the enemy back and deal no damage.
            var explosion = other.GetComponent<Explosion>();
            movable.KnockBack(other.gameObject.transform.position, explosion._velocity);
        }

        else if (other.tag == "ShikigamiTigerAttack")
        {
            // Damage is the miko's basic attack times the shikigami effect rate, truncated by the
            // int cast; for example, 10 × 1.5 gives 15 and 10 × 0.25 gives 2.
            damage = (int)(SingletonMonoBehaviour<Miko>.Instance.basicAttack
                    * SingletonMonoBehaviour<Shikigami>.Instance.ShikigamiInfo.EffectRate);
            movable.KnockBack(Vector2.zero, 0f);
        }

        // Damage is applied once, at the end, only when a branch set damage above zero.
        if (damage > 0)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_enemy_hit");
            TakeDamage(damage);
        }
    }

    void EntryStart()
    {
        // The appearance type picks the entry command; it is initialized once, renewed every ENTRY
        // frame and deleted on leaving ENTRY.
        _choiceEntryCommand = _entryCommands[(int)_status.appearanceType];
        _choiceEntryCommand.Initialize();
    }

    void EntryUpdate()
    {
        _choiceEntryCommand.Renewal();
    }

    void EntryEnd()
    {
        _choiceEntryCommand.Delete();
    }

    void PreDeadStart()
    {
        _choiceDeadCommand = _deadCommands[(int)_status.enemyType];
        _choiceDeadCommand.Initialize();

        // 攻撃状態のときはスコアは入らない
        if (_enemyState.GetPreState() != EnemyState.ATTACK && _inWave)
        {
            // Rewards also need _inWave, so an enemy spawned outside a wave gives no score, kill
            // count or shikigami charge.
            SingletonMonoBehaviour<GameController>.Instance.AddScore(_status.Exp);
            SingletonMonoBehaviour<GameController>.Instance.gameScore.AddEnemyDethCount(this.enemyId);
            SingletonMonoBehaviour<GameController>.Instance.AddShikigamiGauge(
                                   SingletonMonoBehaviour<Shikigami>.Instance.ShikigamiInfo.ChargeRate);

        }
        // Stuck arrows are null-checked and reset, and the list is emptied so a reused enemy
        // starts without arrows.
        foreach (var arrow in _arrowList)
        {
            if (arrow != null)
            {
                arrow.Reset();
            }
        }
        _arrowList.Clear();

        // 死亡アニメーション
        if (!_animator.enabled)
        {
            // The animator may still be off from a WAIT or a time stop, so it is turned back on
            // before the death animation plays.
            _animator.enabled = true;
        }
        // 亀以外は死亡エフェクトを生成して煙にする
        if (_status.enemyType != EnemyStatus.EnemyType.TURTLE)
        {
            // 死亡アニメーションに差し替え
            _animator.Play("Idle", 1);

            // 煙エフェクト生成
            GameObject smokePrefab = Resources.Load<GameObject>(SMOKEPATH);
            GameObject.Instantiate(smokePrefab, transform.position, Quaternion.identity);
            smokePrefab = null;
        }
        // Setting EnemyId to -1 leaves the per-id animation, and the transparent colour hides the
        // HP bar.
        _animator.SetInteger("EnemyId", -1);
        _status.HpIndeicate.SetColor(TALLENEX.Color.ACColor.transparent);

        // Starts the 0.5 second timer that PreDeadUpdate uses for turtles.
        _currentTime = 0f;

    }

    void PreDeadUpdate()
    {
        // For a turtle that has just died, _isDead is cleared after 0.5 seconds of PREDEAD. From
        // then on OnTriggerEnter2D accepts arrows again, which set _isShot.
        if (_status.enemyType == EnemyStatus.EnemyType.TURTLE
            && _isDead)
        {
            _currentTime += Time.deltaTime;
            if (_currentTime > 0.5f)
            {
                // ちょっとだけ当たり判定を効かす
                _isDead = false;
            }
        }
        _choiceDeadCommand.Renewal();
    }

    void PreDeadEnd()
    {
        _choiceDeadCommand.Delete();
    }

    void DeadStart()
    {
        // Clears any tint. Turtles get their smoke only now; other types got theirs in
        // PreDeadStart.
        SetSpriteColor(Color.white);

        if (_status.enemyType == EnemyStatus.EnemyType.TURTLE)
        {
            // 煙エフェクト生成
            GameObject smokePrefab = Resources.Load<GameObject>(SMOKEPATH);
            GameObject.Instantiate(smokePrefab, transform.position, Quaternion.identity);
            smokePrefab = null;
        }
        if (enemyId >= 12)
        {
            // Matches the Play in Initialize for the same id range.
            _psRareEffect.Stop();
        }

        //死亡アニメーションに戻す。
        _animator.Play("Idle", 1);
        this.transform.parent = _parent;
    }

    void DeadUpdate()
    {
        // 削除処理
        if (_status.HpIndeicate.LifeCurrentAmount <= 0)
        {
            if (_inWave)
            {
                WaveController waveController = this.transform.parent.GetComponent<WaveController>();
                if (waveController != null)
                {
                    waveController.ReleaseEnemy(this.transform.gameObject);
                }
                else
                {
                    Debug.LogError("This Parent No WaveController : " + this.transform.parent.name);
                }
            }
            else
            {
                // Outside a wave the object is only deactivated, not released to a controller.
                gameObject.SetActive(false);
            }

        }
    }

    void MoveStart()
    {
        SetSpriteColor(Color.white); // 灰色にしていたらもどす
        // Entering MOVE turns the collider back on, restores the Enemy tag removed by Obstacle
        // hits, and resumes the animation frozen in WAIT from its saved times.
        _charachterCollider.enabled = true;
        if (!this.gameObject.CompareTag("Enemy")) this.gameObject.tag = "Enemy";
        if (_animator.enabled) return;
        ReStartAnimation();
    }

    void MoveUpdate()
    {
        // Moves toward the target each frame at the status speed; Initialize chose the target from
        // the move direction.
        _movable.Move(_target.position, Status.Speed);
    }

    void WaitStart()
    {
        _currentTime = 0;
        // Freezing the animator during the pause saves its times, so MoveStart can resume from the
        // same point.
        StopAnimation();
    }

    void WaitUpdate()
    {
        _currentTime += Time.deltaTime;

        // For example, with _returnTime 1.0 the enemy stays frozen for just over one second after
        // a hit, then moves again.
        if (_currentTime > _returnTime)
        {
            _enemyState.SetState(EnemyState.MOVE);
        }
    }

    void AttackStart()
    {
        // Stops the body, then reuses the dead command and death animation for the attack; unlike
        // PreDeadStart, it gives no rewards and spawns no smoke.
        _movable.Rd2D.velocity = Vector2.zero;

        // 死亡状態の挙動を利用する
        _choiceDeadCommand = _deadCommands[(int)_status.enemyType];
        _choiceDeadCommand.Initialize();

        foreach (var arrow in _arrowList)
        {
            if (arrow != null)
            {
                arrow.Reset();
            }
        }
        _arrowList.Clear();

        // 死亡アニメーション
        if (!_animator.enabled)
        {
            _animator.enabled = true;
        }
        _animator.Play("Idle", 1);
        _animator.SetInteger("EnemyId", -1);
        _status.HpIndeicate.SetColor(TALLENEX.Color.ACColor.transparent);
    }

    void AttackUpdate()
    {
        _choiceDeadCommand.Renewal();
    }

    void AttackEnd()
    {
        _choiceDeadCommand.Delete();
    }

    /// <summary>
    /// Resets a pooled enemy for a new spawn: status, flags, tag, target, animation and parent,
    /// then ENTRY. The entry and dead commands are chosen from the status set here.
    /// </summary>
    public void Initialize(Master.EnemyInfo info, int speed, int attackspeed, Transform parent = null, bool inWave = true, bool startDash = false)
    {
        enemyId = info.ID;
        _status.Initialize(
            info.Life,
            speed,
            attackspeed,
            info.appearanceType,
            info.EnemyType,
            info.MoveDirection,
            info.Exp);

        _baseLayerTime = 0f;
        _animationLayerTime = 0f;
        _isExplision = false;
        _isShell = false;
        _isShot = false;
        _isDead = false;
        _inWave = inWave;

        //タグの初期化
        gameObject.tag = "Enemy";

        // NORMAL chases the miko's own transform and GROUND chases her target transform; any other
        // value keeps the previous _target.
        switch (_status.moveDirection)
        {
            case EnemyStatus.MoveDirection.NORMAL:
                _target = SingletonMonoBehaviour<Miko>.Instance.transform;
                break;
            case EnemyStatus.MoveDirection.GROUND:
                _target = SingletonMonoBehaviour<Miko>.Instance.target;
                break;

        }

        if (enemyId >= 12)
        {
            _psRareEffect.Play();
        }

        _animator.SetInteger("EnemyId", enemyId);
        _animator.Play("Enemy@" + enemyId.ToString(), 1);

        // Saves the current parent for DeadStart before moving under the given one; a null parent
        // puts the object at the scene root.
        _parent = transform.parent;
        transform.parent = parent;

        if (startDash)
        {
            // startDash makes one move call toward the target before ENTRY begins.
            _movable.Move(_target.position, speed);
        }

        _enemyState.SetState(EnemyState.ENTRY);
    }

    public void TakeDamage(int damage)
    {

        EnemyState enemyState = _enemyState.GetCurrentState();
        // Damage is refused in DEAD, PREDEAD, ENTRY and ATTACK, and the object name is logged
        // instead.
        if (enemyState == EnemyState.DEAD
            || enemyState == EnemyState.PREDEAD
            || enemyState == EnemyState.ENTRY
            || enemyState == EnemyState.ATTACK)
        {
            Debug.LogError("damage : " + this.gameObject.name);
            ACDebug.LogError(this.gameObject.name, "white");
            return;
        }

        // Only positive damage shows a damage number; zero or negative damage still goes through
        // the HP update below.
        if (damage > 0)
        {
            // ダメージ
            SingletonMonoBehaviour<DamageController>.Instance.Add(damage, this.transform.position);
        }
        // Damage returns remaining HP over max HP, and the ×100 does not change the sign. For
        // example, with 30 HP of 50, taking 30 gives 0 and PREDEAD, while taking 10 gives 0.4 and
        // WAIT.
        if (_status.Damage(damage) * 100f <= 0f)
        {
            _isExplision = true;
            _isShell = true;
            _isDead = true;
            _enemyState.SetState(EnemyState.PREDEAD);
        }
        else
        {
            _enemyState.SetState(EnemyState.WAIT);
            if (damage > 0)
            {
                _psHitEffect.Play();
            }
        }
    }

    public void SetSpriteColor(Color color)
    {
        _enemyRenderer.color = color;
        // The sub renderer is optional; when it is missing or disabled, only the main sprite is
        // tinted.
        if (_subEnemyRenderer == null || _subEnemyRenderer.enabled == false) return;
        _subEnemyRenderer.color = color;
    }

    /// <summary>
    /// 下位の時の効果音
    /// </summary>
    void ReceivepandaSE()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_pandajump");
    }

    public void ReStartGameTime()
    {
        EnemyState enemyState = _enemyState.GetCurrentState();
        // Uses the same state guard as StopGameTime, so only enemies that a time stop froze are
        // resumed.
        if (enemyState == EnemyState.ATTACK
            || enemyState == EnemyState.DEAD) return;
        if (_enemyState.GetCurrentState() == EnemyState.PREDEAD
            && _status.enemyType != EnemyStatus.EnemyType.TURTLE) return;
        _movable.ReMove();

        // アニメーションの進行開始
        ReStartAnimation();
    }

    public void StopGameTime(bool isContinue)
    {
        // Freezes movement and animation for a time stop, except for attacking, dead, or
        // non-turtle PREDEAD enemies.
        EnemyState enemyState = _enemyState.GetCurrentState();
        if (enemyState == EnemyState.ATTACK
            || enemyState == EnemyState.DEAD) return;
        if (_enemyState.GetCurrentState() == EnemyState.PREDEAD
            && _status.enemyType != EnemyStatus.EnemyType.TURTLE) return;
        _movable.Stop();

        // アニメーションの進行を止める
        StopAnimation();
    }

    void ReStartAnimation()
    {
        // Replays layer 0 from the saved state hash and time, and the per-id layer-1 animation
        // from its saved time.
        _animator.enabled = true;
        _animator.Play(_baseNameHash, 0, _baseLayerTime);
        _animator.Play("Enemy@" + enemyId.ToString(), 1, _animationLayerTime);
    }

    void StopAnimation()
    {
        // The times are read before disabling the animator (a disabled one reports no state), so
        // they can be replayed from the same point later; an animator already stopped (WAIT, then
        // a time stop) keeps the times it saved then.
        if (!_animator.enabled) return;
        _baseLayerTime = _animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        _baseNameHash = _animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
        _animationLayerTime = _animator.GetCurrentAnimatorStateInfo(1).normalizedTime;
        _animator.enabled = false;
    }
}
