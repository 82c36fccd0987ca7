/*
 * Defines a boss that throws items and summons enemies, built on Boss's queued state machine.
 * Awake registers its state actions. Update applies queued changes while the game is playing, but
 * runs state updates only outside time stops. From WAIT, one timer leads to ATTACK, which throws
 * items through a shooter coroutine. A separate deadline leads to CHARGE, whose timer starts at an
 * animation event and leads to SKILL, which summons pooled enemies. Hits during CHARGE can cut
 * this short with FLINCH. The head collider is switched off and on across phases. Stop and restart
 * set _isStop, which holds the coroutines, and pass through to active summoned enemies.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using TALLENEX.Color;

public class FirstBoy : Boss
{
    [SerializeField]
    private Shooter _shooter;
    [SerializeField]
    private Collider2D _headCollision;
    [SerializeField]
    private Transform _summonsPoint;
    [SerializeField]
    private ParticleSystem _psSummons;
    [SerializeField]
    private EnemyPool _enemyPool;
    /// <summary>
    /// Each shot picks a random range between these two values.
    /// </summary>
    [SerializeField]
    private float _minShootRange;
    [SerializeField]
    private float _maxShootRange;
    /// <summary>
    /// Number of enemies summoned per skill, read from GeneralParam01.
    /// </summary>
    private int _skillNumber;
    /// <summary>
    /// While true, the shoot and summon coroutines wait frame by frame without advancing their
    /// counts.
    /// </summary>
    private bool _isStop;

    /// <summary>
    /// Enemies summoned by the skill. It is used to pause, resume and finish the active ones.
    /// </summary>
    private List<Enemy> _enemylist = new List<Enemy>();

    /// <summary>
    /// ENTRY registers only an exit action and WAIT has no entry action. States not registered here
    /// get no actions.
    /// </summary>
    private void Awake()
    {
        StateAdd(State.IDLE, StartIdle);
        StateAdd(State.ENTRY,null,null,ExitEntry);
        StateAdd(State.WAIT, null, UpdateWait, ExitWait);
        StateAdd(State.CHARGE, StartCharge, UpdateCharge, ExitCharge);
        StateAdd(State.ATTACK, StartAttack, null, ExitAttack);
        StateAdd(State.SKILL, StartSkill, null, ExitSkill);
        StateAdd(State.DAMAGE, StartDamage);
        StateAdd(State.FLINCH, StartFlinch, null, ExitFlinch);
        StateAdd(State.DEAD, StartDead);
    }

    /// <summary>
    /// In the listed game states nothing runs, and requests stay queued. ChangeState runs before
    /// the time-stop check, so queued changes still apply during a time stop. Timers and
    /// AfterDamaged stay frozen until it ends.
    /// </summary>
    private void Update()
    {
        var gameState = GameController.Instance.gameState.GetCurrentState();
        if (gameState == GameState.GAME_PAUSING|| gameState == GameState.GAME_SKILL_PRODUCT|| gameState== GameState.CONTINUE_MODAL|| gameState== GameState.DEBUG_MENU) {
            return;
        }

        ChangeState();
        if (GameController.Instance.IsTimeStop)
        {
            return;
        }

        StateUpdate();
        AfterDamaged();
    }

    #region Coroutine
    /// <summary>
    /// _isStop is checked only between shots, so a wait already in progress still completes. Each
    /// thrown item is added to _itemList.
    /// </summary>
    private IEnumerator ShootCoroutine(int shootnum)
    {
        int currentnum = 0;
        while (shootnum>currentnum)
        {
            if (!_isStop)
            {
                var shootitem = _shooter.Shoot(_target.position, _attackPoint.position, Random.Range(_minShootRange, _maxShootRange));
                _itemList.Add(shootitem);
                currentnum++;
                yield return new WaitForSeconds(_bossInfo.AttackInterval);
            }
            else
            {
                yield return 0;
            }
        }
    }
    private IEnumerator SkillCoroutine(int enemynum)
    {
        var info = SavableSingletonBase<Master.Enemy>.Instance.GetEnemy(2);
        var stageinfo = SavableSingletonBase<Master.Stage>.Instance.GetStage(GameManager.Instance.StageID);
        var diffcultyinfo= SavableSingletonBase<Master.WaveDifficulty>.Instance.GetWaveDifficulty(stageinfo.Difficulty);
        int currentnum = 0;
        while (enemynum > currentnum)
        {
            if (!_isStop)
            {
                var enemy = _enemyPool.GetInstance();
                enemy.Key.transform.position = _summonsPoint.position;
                // The cast truncates: a SpeedRate of 1.5 gives 10.
                enemy.Value.Initialize(info, (int)(7 * diffcultyinfo.SpeedRate), 0, null, false);
                _enemylist.Add(enemy.Value);
                currentnum++;
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                yield return 0;
            }
        }
    }
    #endregion
    #region State
    private void StartIdle()
    {
        // IDLE sets only this trigger and plays a sound; it registers no update action.
        _animator.SetTrigger("Appearance");
        AudioManager.Instance.PlaySE("SE_hitotume");
    }
    /// <summary>
    /// Starts play and schedules the first charge. At 40 s with TransitionChageTime 15, CHARGE is
    /// requested after 55 s.
    /// </summary>
    public void ExitEntry()
    {
        GameController.Instance.gameState.SetState(GameState.GAME_PLAYING);
        _transitionChargeTime = Time.timeSinceLevelLoad + _bossInfo.TransitionChageTime;
    }
    /// <summary>
    /// _currentTime is reset only by attack, charge and skill entries and the charge exit, so it
    /// keeps counting across WAIT. If both deadlines pass in the same frame, CHARGE takes the
    /// request slot first and the ATTACK request is refused.
    /// </summary>
    private void UpdateWait()
    {
        _currentTime += Time.deltaTime;

        if (Time.timeSinceLevelLoad > _transitionChargeTime)
        {
            RequestChangeState(State.CHARGE);
        }
        if (_currentTime > _bossInfo.AttackTime)
        {
            RequestChangeState(State.ATTACK);
        }
    }
    private void ExitWait()
    {
        _headCollision.enabled = true;
    }
    private void ReceiveAnimationOppenEye()
    {
        _headCollision.enabled = false;
    }
    private void ReceiveAnimationCloseEye()
    {
        _headCollision.enabled = true;
    }
    /// <summary>
    /// _isCharge stays false until ReceiveAnimationStartCharge runs, so the charge timer does not
    /// advance before that event.
    /// </summary>
    private void StartCharge()
    {
        _totalDamage = 0;
        _currentTime = 0;
        _isCharge = false;
        
        // With MaxHp 1000, HP 299 picks PinchCharge and HP 300 picks NormalCharge.
        if (_status.MaxHp * PINCHSWITCHHP > _status.Hp)
        {
            _animator.SetTrigger("PinchCharge");
        }
        else
        {
            _animator.SetTrigger("NormalCharge");
        }
    }
    /// <summary>
    /// When ChargeTime passes after the charge event, SKILL is requested, unless damage has already
    /// queued another state.
    /// </summary>
    private void UpdateCharge()
    {
        if (!_isCharge)
        {
            return;
        }
        _currentTime += Time.deltaTime;
        if (_currentTime > _bossInfo.ChargeTime)
        {
            RequestChangeState(State.SKILL);
        }
    }
    /// <summary>
    /// Runs whatever state follows CHARGE. It clears the particles, restores the head collider and
    /// resets the timers, and it reschedules the next charge from now.
    /// </summary>
    private void ExitCharge()
    {
        _psCharge.Stop();
        _psCharge.Clear();
        _headCollision.enabled = true;
        _transitionChargeTime = Time.timeSinceLevelLoad + _bossInfo.TransitionChageTime;
        _isCharge = false;
        _currentTime = 0;
    }
    private void ReceiveAnimationStartCharge()
    {
        
        // Ignores the event if the boss left CHARGE before the animation reached it.
        if (CurrentState!=State.CHARGE)
        {
            return;
        }
        _psCharge.Play();
        _isCharge = true;
        _headCollision.enabled = false;
    }
    /// <summary>
    /// The Attack trigger fires only when coming from WAIT, but an idle trigger is always set for
    /// the animation that follows.
    /// </summary>
    private void StartAttack()
    {
        _currentTime = 0;
        if (PreState == State.WAIT)
        {
            _headCollision.enabled = false;
            _animator.SetTrigger("Attack");
        }
        if (_status.MaxHp * PINCHSWITCHHP > _status.Hp)
        {
            _animator.SetTrigger("PinchIdle");
        }
        else
        {
            _animator.SetTrigger("NormalIdle");
        }
    }
    private void ExitAttack()
    {
        _headCollision.enabled = true;
    }
    private void ReceiveAnimationAttack()
    {
        if (CurrentState == State.DEAD)
        {
            return;
        }
        AudioManager.Instance.PlaySE("SE_hitotume_throw");
        // Throws ThrowNumber items, spaced by AttackInterval.
        StartCoroutine(ShootCoroutine(_bossInfo.ThrowNumber));
    }
    private void StartSkill()
    {
        _animator.SetTrigger("Skill");
        if (_status.MaxHp * PINCHSWITCHHP > _status.Hp)
        {
            _animator.SetTrigger("PinchIdle");
        }
        else
        {
            _animator.SetTrigger("NormalIdle");
        }
        _currentTime = 0;
    }
    /// <summary>
    /// Clears damage accumulated before the skill and schedules the next charge from now.
    /// </summary>
    private void ExitSkill()
    {
        _totalDamage = 0;
        _transitionChargeTime = Time.timeSinceLevelLoad + _bossInfo.TransitionChageTime;
    }
    private void ReceiveAnimationStartSkill()
    {
        if(CurrentState == State.DEAD)
        {
            return;
        }
        _psSummons.Play();
        // Summons _skillNumber enemies, half a second apart.
        StartCoroutine(SkillCoroutine(_skillNumber));
    }
    private void ReceiveAnimationExitSkill()
    {
        _psSummons.Stop();
    }
    private void StartDamage()
    {
        _animator.SetTrigger("Damage");
        if (_status.MaxHp * PINCHSWITCHHP > _status.Hp)
        {
            _animator.SetTrigger("PinchIdle");
        }
        else
        {
            _animator.SetTrigger("NormalIdle");
        }
    }
    private void StartFlinch()
    {
        // Switches every registered hit zone marked for flinch to its flinch tag. ExitFlinch
        // switches them all back.
        FlinchCollision.SetActive(true);
        _animator.SetTrigger("Flinch");
        if (_status.MaxHp * PINCHSWITCHHP > _status.Hp)
        {
            _animator.SetTrigger("PinchIdle");
        }
        else
        {
            _animator.SetTrigger("NormalIdle");
        }
    }
    /// <summary>
    /// Also clears _isFlinch and the weak-hit count, so AfterDamaged stops timing once FLINCH is
    /// left.
    /// </summary>
    private void ExitFlinch()
    {
        FlinchCollision.SetActive(false);
        _isFlinch = false;
        _currentWeakCount = 0;
    }
    /// <summary>
    /// StopAllCoroutines ends pending throws and summons. The game state chosen depends on the
    /// stage's MapType. Score, kill count, arrow resets and a transparent HP bar follow.
    /// </summary>
    private void StartDead()
    {
        _animator.SetTrigger("Dead");
        StopAllCoroutines();
        if (GameManager.Instance.StageInfo.MapType != 5)
        {
            GameController.Instance.gameState.SetState(GameState.BOSS_SUBJURED);
        }
        else
        {
            GameController.Instance.gameState.SetState(GameState.BOSS_NOMAL_SUBJURED);
        }
        GameController.Instance.AddScore(_status.Exp);
        GameController.Instance.gameScore.AddEnemyDethCount(_bossInfo.EnemyID);
        FlinchCollision.DeleteArrow();
        _weakPoint.DeleteArrow();
        _status.HpIndeicate.SetColor(ACColor.transparent);
    }
    #endregion
    /// <summary>
    /// Like the base version it deletes active items, and it also moves each still-active summoned
    /// enemy to PREDEAD.
    /// </summary>
    public override void ReceiveAnimationDeadItem()
    {
        var list = _itemPool.GetActiveClassList();
        var items = list.ToArray();
        foreach (var item in items)
        {
            item.DeleteItem();
        }
        foreach (var item in _enemylist)
        {
            if (!item.gameObject.activeSelf)
            {
                continue;
            }
            item.State.SetState(Enemy.EnemyState.PREDEAD);
        }
    }
    public override void Initialize(Master.BossInfo bossinfo, Master.EnemyInfo enemyinfo, Transform parent)
    {
        base.Initialize(bossinfo, enemyinfo, parent);
        // The cast truncates any fractional part of the parameter.
        _skillNumber = (int)bossinfo.GeneralParam01;
        _isStop = false;
    }
    /// <summary>
    /// Differs from the base version in two ways. FLINCH is fully invincible, with no Difence flag.
    /// Damage built up during CHARGE past FlinchDamage requests FLINCH instead of DAMAGE.
    /// </summary>
    public override void TakeDamage(int damage, bool isweak = false)
    {
        if (CurrentState == State.DEAD || CurrentState == State.CONTINUE)
        {
            return;
        }

        DamageController.Instance.Add(damage, transform.position);

        float enemyhp = _status.Damage(damage);
        if (enemyhp > 0)
        {
            //無敵状態
            if (CurrentState == State.DAMAGE || CurrentState == State.SKILL || CurrentState == State.ATTACK || CurrentState == State.PINCHIATTACK || CurrentState == State.FLINCH)
            {
                return;
            }

            if (CurrentState == State.CHARGE)
            {
                _totalDamage += damage;
                if (_totalDamage > _bossInfo.FlinchDamage)
                {
                    if (RequestChangeState(State.FLINCH))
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
            RequestChangeState(State.DEAD);
        }
    }
    public override void ReStartGameTime()
    {
        // The flag is cleared before enemies and the base resume, so the coroutines continue on
        // their next frame.
        _isStop = false;
        foreach (var enemy in _enemylist)
        {
            if (!enemy.gameObject.activeSelf)
            {
                continue;
            }
            enemy.ReStartGameTime();
        }
        base.ReStartGameTime();
    }
    public override void StopGameTime(bool isContinue)
    {
        // Only active summoned enemies are told to stop; pooled inactive ones are skipped.
        _isStop = true;
        foreach (var enemy in _enemylist)
        {
            if (!enemy.gameObject.activeSelf)
            {
                continue;
            }
            enemy.StopGameTime(isContinue);
        }
        base.StopGameTime(isContinue);
    }
}
