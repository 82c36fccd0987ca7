/*
 * Runs a boss as a state machine keyed by State. Damage handling and animation events do not
 * switch state directly; they queue one requested state, and ChangeState applies it later.
 * Subclasses register entry, update and exit actions with StateAdd, then call ChangeState,
 * StateUpdate and AfterDamaged each frame. TakeDamage lowers status HP, then picks a reaction from
 * the current state, a weak-hit count or damage accumulated while charging. StopGameTime and
 * ReStartGameTime freeze and resume the animator, charge particles and pooled items, and work as a
 * pair: the resume replays the animator state captured at the stop.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Boss : MonoBehaviour
{
    /// <summary>
    /// NONE to CONTINUE take 0 to 10. PINCHIATTACK restarts at 20 (PINCHIWAIT is 21), FUN is 30 and
    /// RUSH is 62, so those values stay fixed if entries are added earlier in the list.
    /// </summary>
    public enum State: int
    {
        NONE,
        IDLE,
        ENTRY,
        WAIT,
        CHARGE,
        ATTACK,
        SKILL,
        DAMAGE,
        FLINCH,
        DEAD,
		CONTINUE,

        PINCHIATTACK=20,
        PINCHIWAIT,

        FUN = 30,
        RUSH = 62,
    }
    public enum BossType { BOSS_APPEARANCE = 1 }  // Wave_Enemy の is_boss
    public const string BOSS_DEADEFFECT_PATH = "Prefabs/Smoke_Boss";
    /// <summary>
    /// Fraction of max HP used as MaxHp * 0.3 &gt; Hp. With max 1000 the threshold is 300, so HP
    /// 299 counts as pinch and HP 300 does not.
    /// </summary>
    public const float PINCHSWITCHHP = 0.3f;
    [SerializeField]
    protected EnemyStatus _status;
    [SerializeField]
    protected Transform _target;
    [SerializeField]
    protected Transform _attackPoint;
    [SerializeField]
    protected WeakCollision _weakPoint;
    [SerializeField]
    protected Animator _animator;
    [SerializeField]
    protected Transform _children;
    [SerializeField]
    protected ParticleSystem _psCharge;
    [SerializeField]
    protected Master.BossInfo _bossInfo;
    [SerializeField]
    protected ItemPool _itemPool;
    
    protected List<Arrow> _arrowList = new List<Arrow>();
    protected List<GameObject> _itemList = new List<GameObject>();

    /// <summary>
    /// Holds the current state, the previous state and the actions registered for each state.
    /// </summary>
    private StateMachine<State> _state = new StateMachine<State>();
    /// <summary>
    /// Single pending-state slot, where NONE means nothing is queued. Only ChangeState consumes it.
    /// </summary>
    private State _requestState;

    protected Transform _parent;
    /// <summary>
    /// Set in StopGameTime and read back in ReStartGameTime to replay the same clip at the same
    /// point.
    /// </summary>
    protected AnimatorStateInfo _animatorStateInfo;
    protected float _animationNormalizeTime;
    /// <summary>
    /// Weak-point hits counted since the last flinch or reset.
    /// </summary>
    protected int _currentWeakCount;
    protected float _currentTime;
    /// <summary>
    /// Time accumulated by AfterDamaged while _isFlinch is set.
    /// </summary>
    protected float _elapsedTimeAtDamage;
    /// <summary>
    /// Absolute Time.timeSinceLevelLoad value after which subclasses request CHARGE, not a
    /// duration.
    /// </summary>
    protected float _transitionChargeTime;
    /// <summary>
    /// Damage accumulated while in CHARGE, compared with FlinchDamage.
    /// </summary>
    protected int _totalDamage;
    protected bool _isCharge;
    protected bool _isFlinch;
    protected bool _isContinue;
    /// <summary>
    /// Read only by ReceiveAnimationSetState, where it allows a FUN to WAIT change.
    /// </summary>
    protected bool _isTransitionState;

    public State PreState
    {
        get 
        {
            return _state.GetPreState();
        }
    }
    public State CurrentState
    {
        get 
        {
            return _state.GetCurrentState();
        }
    }
    /// <summary>
    /// Resets status, animator parameters, lists and counters. It also clears the request slot,
    /// then sets IDLE directly on the state machine instead of queuing it. _target falls back to
    /// Miko.Instance only when no target was assigned in the inspector.
    /// </summary>
    public virtual void Initialize(Master.BossInfo bossinfo,Master.EnemyInfo enemyinfo,Transform parent)
    {
        _status.Initialize(enemyinfo.Life, 0, 0, 0, 10, 0, enemyinfo.Exp);
        _bossInfo = bossinfo;
        _requestState = State.NONE;
        _parent = parent;
        // Hp is a normalized value here, so 1 means full health.
        _animator.SetFloat("Hp", 1);
        _animator.SetBool("Dead",false);
        _animator.Play("PreIdle", 0);
        if(_target==null)
        {
            _target = Miko.Instance.transform;
        }

        _arrowList.Clear();
        _itemList.Clear();

        _totalDamage = 0;
        _currentWeakCount = 0;
        _currentTime = 0;
        _elapsedTimeAtDamage = 0;
        _transitionChargeTime = 0;
        _isCharge = false;
        _isFlinch = false;
        // Re-read from GameController on every Initialize, so a reused boss picks up the current
        // setting.
        _isContinue = GameController.Instance.ShowAds;

        _state.SetState(State.IDLE);
    }
    /// <summary>
    /// HP is always reduced and the damage popup always shown before any state check. Invincible
    /// states still lose HP; they just don't react. With FlinchCount 3, weak hits one to three each
    /// request DAMAGE, and the fourth requests FLINCH and resets the count. The count still rises
    /// when the DAMAGE request is refused.
    /// </summary>
    public virtual void TakeDamage(int damage,bool isweak=false)
    {
        if (CurrentState == State.DEAD||CurrentState==State.CONTINUE)
        {
            return;
        }

        DamageController.Instance.Add(damage, transform.position);

        float enemyhp=_status.Damage(damage);
        if (enemyhp > 0)
        {
            //無敵状態
            if (CurrentState == State.DAMAGE || CurrentState == State.SKILL || CurrentState == State.ATTACK || CurrentState == State.PINCHIATTACK)
            {
                return;
            }
            // Flinch only sets the animator's Difence flag; no state is requested.
            if (CurrentState == State.FLINCH)
            {
                _animator.SetBool("Difence", true);
                return;
            }
            if (CurrentState == State.CHARGE)
            {
                _totalDamage += damage;
                // Example: with FlinchDamage 100, hits of 60 and then 50 bring the total to 110,
                // which exceeds 100 and requests DAMAGE. The counters reset only if the request is
                // accepted.
                if (_totalDamage > _bossInfo.FlinchDamage)
                {
                    if (RequestChangeState(State.DAMAGE))
                    {
                        _currentWeakCount = 0;
                        _totalDamage = 0;
                        _isFlinch = true;
                    }
                }
                return;
            }
            if (!isweak)
            {
                return;
            }
            _currentWeakCount++;
            if (_currentWeakCount > _bossInfo.FlinchCount)
            {
                if (RequestChangeState(State.FLINCH))
                {
                    _currentWeakCount = 0;
                    _isFlinch = true;

                }
            }
            else
            {
                RequestChangeState(State.DAMAGE);
            }
        }
        else
        {
            // Reached when HP is zero or below. A DEAD request is always accepted, even over a
            // pending one.
            RequestChangeState(State.DEAD);
        }
    }
    /// <summary>
    /// Meant to be called every frame. Once flinching, it adds frame time until InvincibleTime
    /// passes, then fires the Return trigger and clears the flag. With InvincibleTime 2 this
    /// happens on the first frame after 2 seconds.
    /// </summary>
    public virtual void AfterDamaged()
    {
        if (!_isFlinch)
        {
            return;
        }
        _elapsedTimeAtDamage += Time.deltaTime;
        if (_elapsedTimeAtDamage > _bossInfo.InvincibleTime)
        {
            _animator.SetTrigger("Return");
            _elapsedTimeAtDamage = 0;
            _isFlinch = false;
        }
    }
    public void StateAdd(State key, Action entryact = null, Action updateact = null, Action exitact = null)
    {
        _state.Add(key, entryact, updateact, exitact);
    }
    public void StateUpdate()
    {
        _state.Update();
    }
    /// <summary>
    /// DEAD and CONTINUE overwrite any pending request. Any other state is accepted only when the
    /// slot is empty and the state differs from the current one, so the first request in a frame
    /// wins. The return value lets callers reset counters only on success.
    /// </summary>
    public bool RequestChangeState(State state)
    {
        if (state == State.DEAD || state == State.CONTINUE)
        {
            _requestState = state;
            return true;
        }

        if (_requestState != State.NONE)
        {
            return false;
        }

        if (CurrentState == state)
        {
            return false;
        }
        

        _requestState = state;
        return true;
    }
    /// <summary>
    /// Applies and clears the queued state. With nothing queued, it does nothing.
    /// </summary>
    public void ChangeState()
    {
        if (_requestState == State.NONE)
        {
            return;
        }
        _state.SetState(_requestState);
        _requestState = State.NONE;
    }
    public virtual void RemoveItemList(GameObject obj)
    {
        _itemList.Remove(obj);
    }
    #region Recive Aniamtion
    /// <summary>
    /// Writes the request slot directly, skipping RequestChangeState, so it can replace a pending
    /// request. It refuses the current state, any change once DEAD, CHARGE to WAIT, and FUN to WAIT
    /// unless _isTransitionState is set.
    /// </summary>
    private void ReceiveAnimationSetState(State state)
    {
        if (CurrentState == state)
        {
            return;
        }
        if (CurrentState == State.DEAD)
        {
            return;
        }
        if (CurrentState == State.CHARGE && state == State.WAIT)
        {
            return;
        }

        if (CurrentState == State.FUN && state == State.WAIT&&!_isTransitionState)
        {
            return;
        }

        _requestState = state;
    }
    /// <summary>
    /// Hands the boss back to the WaveController on its parent, together with the parent saved in
    /// Initialize. If the parent has no WaveController, it only logs an error.
    /// </summary>
    public virtual void ReceiveAnimationExitDead()
    {
        var wave = transform.parent.GetComponent<WaveController>();
        if (wave != null)
        {
            wave.ReleaseBoss(gameObject, _parent);
        }
        else
        {
            ACDebug.LogError("This Parent No WaveController : " + transform.parent.name, "white");
        }
    }

    private void ReceiveAnimationDeadEffect()
    {
        // Loads the prefab from Resources on each call and spawns it at _children's position.
        var go = Resources.Load<GameObject>(BOSS_DEADEFFECT_PATH);
        Instantiate(go, _children.position, Quaternion.identity);
        AudioManager.Instance.PlaySE("SE_boss_die");
    }
    /// <summary>
    /// Copies the active list to an array first, so the loop is unaffected if DeleteItem changes
    /// the pool's active list.
    /// </summary>
    public virtual void ReceiveAnimationDeadItem()
    {
        var list = _itemPool.GetActiveClassList();
        var items = list.ToArray();
        foreach (var item in items)
        {
            item.DeleteItem();
        }

        _itemList.Clear();
        _arrowList.Clear();
    }
    #endregion
    /// <summary>
    /// Re-enables the animator and replays the captured clip at its captured normalized time. If
    /// the boss changed state while stopped, paused charge particles are stopped instead of
    /// resumed.
    /// </summary>
    public virtual void ReStartGameTime()
    {
        _animator.enabled = true;
        _animator.Play(_animatorStateInfo.shortNameHash, 0, _animatorStateInfo.normalizedTime);
        if (_psCharge.isPaused)
        {
            if (CurrentState == State.CHARGE)
            {
                _psCharge.Play();
            }
            else
            {
                _psCharge.Stop();
            }
            
        }
        // _itemPool can be unassigned, so this is guarded here as in StopGameTime.
        if (_itemPool != null)
        {
            var list = _itemPool.GetActiveClassList();
            for (int i = 0; i < list.Count; i++)
            {
                list[i].ReStartGameTime();
            }
        }
    }
    public virtual void StopGameTime(bool isContinue)
    {
        // Captured before disabling the animator (a disabled one reports no state), so the resume
        // point matches the frozen pose.
        _animatorStateInfo = _animator.GetCurrentAnimatorStateInfo(0);
        _animator.enabled = false;
        // Particles are paused only if playing, which is why the resume path checks isPaused.
        if (_psCharge.isPlaying)
        {
            _psCharge.Pause();
        }
        if (_itemPool != null)
        {
            var list = _itemPool.GetActiveClassList();
            for (int i = 0; i < list.Count; i++)
            {
                list[i].StopGameTime(isContinue);
            }
        }
    }
}
