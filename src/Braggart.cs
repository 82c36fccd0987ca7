using UnityEngine;
using DG.Tweening;
using System.Collections;

/// <summary>
/// Tengu boss with a state machine: idle and entry, waiting, alternating leaf attacks and wind
/// storms, charging into a sine-wave skill, damage, flinch and death.
/// </summary>
public class Braggart : Boss
{
    [SerializeField]
    private LeafCutter _leafCutter;
    [SerializeField]
    private float _range = 4;
    [SerializeField]
    private float _speed = 0.05f;
    [SerializeField]
    private ParticleSystem _stromParticle;
    [SerializeField]
    private ParticleSystem _wingParticle;
    [SerializeField]
    private StormCollider _stromCollider;
    /// <summary>リーフスピード(最小値)</summary>
    [SerializeField]
    private float _minLeafSpeed;
    /// <summary>リーフスピード(最大値)</summary>
    [SerializeField]
    private float _maxLeafSpeed;
    /// <summary>発射角度(最小値)</summary>
    [SerializeField]
    private float _minShootAngle;
    /// <summary>発射角度(最大値)</summary>
    [SerializeField]
    private float _maxShootAngle;

    /// <summary>直前のステート</summary>
    private State _idlePreState;

    /// <summary>
    /// Number of leaves fired by the skill, read from GeneralParam02 in Initialize.
    /// </summary>
    private int _skillNumber;
    /// <summary>
    /// How long the storm lasts, read from GeneralParam01 in Initialize.
    /// </summary>
    private float _funTime;
    /// <summary>
    /// Becomes true only once the storm has really started, so UpdateFun does not count time during
    /// the start animation.
    /// </summary>
    private bool _isFun;

    //ピンチ中か
    private bool _isPinch;

    //ステート管理用
    private bool _isStop;

    //ゲッター
    public LeafCutter leafCutter { get { return _leafCutter; } }

    /// <summary>
    /// Registers start, update and exit callbacks for each state; a null means that state has
    /// nothing to do at that point.
    /// </summary>
    private void Awake()
    {
        StateAdd(State.IDLE, StartIdle, null, null);
        StateAdd(State.ENTRY, null, null, ExitEntry);
        StateAdd(State.WAIT, null, UpdateWait, null);
        StateAdd(State.CHARGE, StartCharge, UpdateCharge, ExitCharge);
        StateAdd(State.ATTACK, StartAttack, null, null);
        StateAdd(State.FUN, StartFun, UpdateFun, ExitFun);
        StateAdd(State.SKILL, StartSkill, null, ExitSkill);
        StateAdd(State.DAMAGE, StartDamage, null, null);
        StateAdd(State.FLINCH, StartFlinch, null, ExitFlinch);
        StateAdd(State.DEAD, StartDead, null, null);
    }

    private void Update()
    {
        //ポーズ中は処理しない
        GameState currentState = SingletonMonoBehaviour<GameController>.Instance.gameState.GetCurrentState();
        // While paused, in a skill cutscene, in the continue dialog or in the debug menu, neither
        // transitions nor updates run.
        if (currentState == GameState.GAME_PAUSING || currentState == GameState.GAME_SKILL_PRODUCT || currentState == GameState.CONTINUE_MODAL || currentState == GameState.DEBUG_MENU) { return; }

        // Pending state changes are applied even while time is stopped; only the per-state update
        // is skipped.
        ChangeState();

        if (SingletonMonoBehaviour<GameController>.Instance.IsTimeStop) { return; }

#if DEVELOPMENT_BUILD || UNITY_EDITOR
        //デバッグコマンド(必ずピンチ状態に至る)
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Takes 70% of current HP as a weak-spot hit to force the pinch threshold.
            TakeDamage((int)(_status.Hp * 0.7), true);
        }
#endif

        StateUpdate();
    }

    /// <summary>
    /// リーフカッターを発射しアイテムリストに追加する
    /// </summary>
    /// <param name="shootnum">発射する数</param>
    IEnumerator ShootCoroutine(int shootnum)
    {
        int currentnum = 0;
        // Target and origin are captured once, so every leaf in this volley uses the same base
        // positions.
        Vector3 target = _target.position;
        Vector3 own = _attackPoint.position;
        // 攻撃数分回す
        while (shootnum > currentnum)
        {
            //リーフカッターを発射し、アイテムリストに追加する
            GameObject leaf = _leafCutter.Shoot(
                new Vector3(target.x, target.y + Random.Range(-5f, 5f), target.z),
                new Vector3(own.x + Random.Range(-5f, 5f), own.y + Random.Range(0, 3f), own.z),
                Random.Range(_minLeafSpeed, _maxLeafSpeed), Random.Range(_minShootAngle, _maxShootAngle));
            // The tracked list must empty before UpdateWait starts the next attack or storm.
            _itemList.Add(leaf);
            currentnum++;
        }
        // All leaves come out in the same frame; the coroutine never waits.
        yield break;
    }

    /// <summary>
    /// スキルのリーフカッターを発射しアイテムリストに追加する
    /// sinカーブでリーフカッターを移動させる
    /// </summary>
    /// <param name="shootnum">発射する数</param>
    IEnumerator SkillCoroutine(int shootnum)
    {
        // The starting angle of 0 means the first leaf aims at the target's height; later ones
        // swing by up to _range above and below.
        int currentnum = 0;
        float angle = 0;
        // Every leaf leaves from the position captured at start, even if the attack point moves
        // afterwards.
        Vector3 startpos = _attackPoint.position;

        // 攻撃数分回す
        while (shootnum > currentnum)
        {
            // While the game is stopped the loop waits frame by frame without firing or counting,
            // so the full count still comes out after resuming.
            if (!_isStop)
            {
                //リーフカッターを発射し、アイテムリストに追加する
                Vector3 target = new Vector3(_target.position.x, _target.position.y + Mathf.Sin(angle) * _range, 0);
                GameObject leaf = _leafCutter.SkillShoot(target, startpos, 30f);
                _itemList.Add(leaf);
                currentnum++;
                // _speed is the sine phase added per leaf in radians, not a movement speed.
                // Example: 0.05 per leaf gives about 126 leaves per full wave.
                angle += _speed;
                // About ten leaves per second, ignoring frame granularity.
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                yield return 0;
            }
        }
        yield break;
    }

    /// <summary>
    /// 開始処理
    /// </summary>
    private void StartIdle()
    {
        // The entry animation drives the move into ENTRY; its exit starts the fight.
        _animator.SetTrigger("Appearance");
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_tengu_wind", 0);
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    private void ExitEntry()
    {
        //戦闘開始
        SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.GAME_PLAYING);
        // The first charge is scheduled TransitionChageTime seconds after the fight begins.
        _transitionChargeTime = Time.timeSinceLevelLoad + _bossInfo.TransitionChageTime;
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    private void UpdateWait()
    {
        // Waiting is frozen while the pinch animation plays; ReceiveAnimationRefalsePinch clears
        // the flag.
        if (_animator.GetBool("Pinch")) { return; }

        // A charge request and an attack request can both be made in the same frame; which one
        // wins is up to RequestChangeState.
        _currentTime += Time.deltaTime;
        //チャージ移行時間を超えたらチャージステートに移行
        if (Time.timeSinceLevelLoad > _transitionChargeTime)
        {
            RequestChangeState(State.CHARGE);
        }
        // A new action needs both the attack interval to pass and every earlier leaf to be gone.
        if (_currentTime > _bossInfo.AttackTime && _itemList.Count <= 0)
        {
            // Alternates attack and storm; _idlePreState records what was just chosen.
            if(_idlePreState == State.FUN)
            {
                _currentTime = 0;
                _idlePreState = State.ATTACK;
                RequestChangeState(State.ATTACK);
            }
            else
            {
                _currentTime = 0;
                _idlePreState = State.FUN;
                RequestChangeState(State.FUN);
            }
        }
    }

    /// <summary>
    /// ピンチアニメーションのreceiveAnimationイベント
    /// </summary>
    private void ReceiveAnimationRefalsePinch()
    {
        // Called by an animation event. Clearing the bool lets UpdateWait run again, and _isPinch
        // switches the damage and flinch motions and skips storm animation events.
        _animator.SetBool("Pinch", false);
        _isPinch = true;
        // The next charge is timed from the end of the pinch animation.
        _transitionChargeTime = Time.timeSinceLevelLoad + _bossInfo.TransitionChageTime;
    }

    /// <summary>
    /// 開始処理
    /// </summary>
    private void StartCharge()
    {
        // The charge's damage total starts from zero so only hits during this charge can cancel
        // it.
        _totalDamage = 0;
        _currentTime = 0;
        // The charge timer waits until the animation event sets this flag.
        _isCharge = false;
        _animator.SetTrigger("Charge");
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    private void UpdateCharge()
    {
        //ここでReceiveAnimationStartChargeが呼ばれるまで待っている
        if (!_isCharge) { return; }
        _currentTime += Time.deltaTime;
        if (_currentTime > _bossInfo.ChargeTime)
        {
            //スキルステートに移行する
            RequestChangeState(State.SKILL);
        }
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    private void ExitCharge()
    {
        //チャージ終了
        _psCharge.Stop();
        // Clear removes particles that are already out, not just stopping new ones.
        _psCharge.Clear();
        // The flinch hit area is open only during flinch; any way out of charge closes it.
        FlinchCollision.SetActive(false);
        // Leaving charge for any reason schedules the next charge from now.
        _transitionChargeTime = Time.timeSinceLevelLoad + _bossInfo.TransitionChageTime;
        _isCharge = false;
        _currentTime = 0;
    }

    /// <summary>
    /// チャージアニメーションのreceiveAnimationイベント
    /// </summary>
    private void ReceiveAnimationStartCharge()
    {
        //ExitChargeで初期化したら、余計なことしない
        if (CurrentState != State.CHARGE) { return; }
        // The check above keeps a late animation event from restarting the effect after the charge
        // has ended.
        _psCharge.Play();
        _isCharge = true;
    }

    /// <summary>
    /// 開始処理
    /// </summary>
    private void StartAttack()
    {
        // Leaves are fired by the ReceiveAnimationAttack event, not here.
        _currentTime = 0;
        _animator.SetTrigger("Attack");
    }

    /// <summary>
    /// アタックアニメーションのreceiveAnimationイベント
    /// </summary>
    private void ReceiveAnimationAttack()
    {
        // Events from an animation still playing at death must not fire leaves.
        if (CurrentState == State.DEAD)
        {
            return;
        }
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_tenngu_throw", 0);
        // Every fired leaf goes into _itemList, which UpdateWait waits to see empty.
        StartCoroutine(ShootCoroutine(_bossInfo.ThrowNumber));
    }

    /// <summary>
    /// 開始処理
    /// </summary>
    private void StartFun()
    {
        // The timer is held until the storm really starts, either from the animation event or
        // right away below.
        _isFun = false;
        _currentTime = 0;
        _isTransitionState = false;
        _animator.SetTrigger("FunStart");
        //ピンチだった場合、アニメーションイベントを飛ばす
        if (_isPinch)
        {
            // In pinch the storm starts at once instead of waiting for the start animation event.
            ReceiveAnimationStartFun();
        }
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    private void UpdateFun()
    {
        if (!_isFun) { return; }
        _currentTime += Time.deltaTime;
        // Once the storm time passes, the FunEnd animation takes over the way out of this state.
        if (_currentTime > _funTime)
        {
            // _currentTime is zeroed here so counting is not repeated each frame after the end
            // trigger; _isFun stays true until ReceiveAnimationExitFun.
            _currentTime = 0f;
            _isTransitionState = true;
            _animator.SetTrigger("FunEnd");
        }
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    private void ExitFun()
    {
        _currentTime = 0;
        _isTransitionState = false;
        if (_isPinch)
        {
            // In pinch the exit animation event does not come, so the storm is shut down here.
            ReceiveAnimationExitFun();
        }
    }

    
    /// <summary>
    /// Starts the storm: both the particles and the arrow-turning collider.
    /// </summary>
    private void ReceiveAnimationStartFun()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_tengu_wind", 0);
        _stromParticle.Play();
        _stromCollider.Play();
        _currentTime = 0;
        _isFun = true;
    }

    /// <summary>
    /// Stops the storm. Stop(true) also stops child particle systems.
    /// </summary>
    private void ReceiveAnimationExitFun()
    {
        _isFun = false;
        _stromParticle.Stop(true);
        _stromCollider.Stop();
    }

    /// <summary>
    /// スキル処理が始まる前に呼ばれる処理
    /// </summary>
    private void StartSkill()
    {
        // Leaves come from the ReceiveAnimationSkill event.
        _animator.SetTrigger("Skill");
        _currentTime = 0;
    }

    /// <summary>
    /// スキル処理の終わりに呼ばれる
    /// </summary>
    private void ExitSkill()
    {
        // Damage taken during the skill does not carry into the next charge.
        _totalDamage = 0;
        _transitionChargeTime = Time.timeSinceLevelLoad + _bossInfo.TransitionChageTime;
    }

    /// <summary>
    /// スキルアニメーションのreceiveAnimationイベント
    /// </summary>
    private void ReceiveAnimationSkill()
    {
        if (CurrentState == State.DEAD)
        {
            return;
        }
        // Firing is spread out over time; leaving SKILL does not stop this coroutine.
        StartCoroutine(SkillCoroutine(_skillNumber));
    }

    /// <summary>
    /// 開始処理
    /// </summary>
    private void StartDamage()
    {
        //ピンチ前後でダメージモーション変更
        if (!_isPinch)
        {
            _animator.SetTrigger("NormalDamage");
        }
        else
        {
            _animator.SetTrigger("PinchDamage");
        }
    }

    /// <summary>
    /// ダメージアニメーションのreceiveAnimationイベント
    /// </summary>
    private void PlayWingParticle()
    {
        // Paused and resumed together with game time in StopGameTime and ReStartGameTime.
        _wingParticle.Play();
    }

    /// <summary>
    /// 開始処理
    /// </summary>
    private void StartFlinch()
    {
        // The flinch hit area is only active while flinching.
        FlinchCollision.SetActive(true);
        //ピンチ前後でひるみモーション変更
        if (!_isPinch)
        {
            _animator.SetTrigger("NormalFlinch");
        }
        else
        {
            _animator.SetTrigger("PinchFlinch");
        }
        _currentTime = 0;
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    private void ExitFlinch()
    {
        FlinchCollision.SetActive(false);
        _isFlinch = false;
        // Weak hits start counting from zero after each flinch.
        _currentWeakCount = 0;
    }

    /// <summary>
    /// 死亡ステートの開始時の処理
    /// </summary>
    private void StartDead()
    {
        _animator.SetTrigger("Dead");
        // Stops leaf firing from this object; coroutines run by LeafCutter keep going.
        StopAllCoroutines();

        // Map type 5 reports a different defeat state; the number is compared as shown.
        if (SingletonMonoBehaviour<GameManager>.Instance.StageInfo.MapType != 5)
        {
            SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.BOSS_SUBJURED);
        }
        else
        {
            SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.BOSS_NOMAL_SUBJURED);
        }

        SingletonMonoBehaviour<GameController>.Instance.AddScore(_status.Exp);
        SingletonMonoBehaviour<GameController>.Instance.gameScore.AddEnemyDethCount(_bossInfo.EnemyID);
        //弱点の予兆消す
        FlinchCollision.DeleteArrow();
        // Arrows stuck in both weak areas are reset so they don't stay on the dead boss.
        _weakPoint.DeleteArrow();
        //HP示すやつ消す
        _status.HpIndeicate.SetColor(TALLENEX.Color.ACColor.transparent);
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="bossinfo">ボスの情報</param>
    /// <param name="enemyinfo">エネミーの情報</param>
    /// <param name="parent">親オブジェクト</param>
    public override void Initialize(Master.BossInfo bossinfo, Master.EnemyInfo enemyinfo, Transform parent)
    {
        // The base runs first; the fields below rely on bossinfo and are set after it.
        base.Initialize(bossinfo, enemyinfo, parent);
        _funTime = bossinfo.GeneralParam01;
        _skillNumber = (int)bossinfo.GeneralParam02;
        _isFun = false;
        _isPinch = false;
        _isStop = false;
    }

    /// <summary>
    /// ダメージを与える処理
    /// </summary>
    /// <param name="damage">ダメージ</param>
    /// <param name="isweak">弱点攻撃か</param>
    public override void TakeDamage(int damage, bool isweak = false)
    {
        //死亡状態、コンティニュー状態の時は飛ばす
        if (CurrentState == State.DEAD || CurrentState == State.CONTINUE) { return; }
        SingletonMonoBehaviour<DamageController>.Instance.Add(damage, transform.position);
        // A result <= 0 means the HP is gone, which leads to DEAD at the bottom.
        float remainingHp = _status.Damage(damage);
        if (remainingHp > 0)
        {
            // The pinch animation is requested once, when HP first drops below the threshold share
            // of max HP.
            if (_status.MaxHp * PINCHSWITCHHP > _status.Hp &&
                !_animator.GetBool("Pinch") && !_isPinch)
            {
                _animator.SetBool("Pinch", true);
            }
            //動作中なら飛ばす
            if (CurrentState == State.FLINCH ||
                CurrentState == State.DAMAGE ||
                CurrentState == State.ATTACK ||
                CurrentState == State.PINCHIATTACK) { return; }
            // During the storm, hits only take HP.
            if (CurrentState == State.FUN) { return; }
            //チャージ中のひるみモーション
            if (CurrentState == State.CHARGE)
            {
                // While charging, any hit counts toward cancelling the charge, weak or not.
                _totalDamage += damage;
                //ダメージ値でスキル発動の無効
                if (_totalDamage > _bossInfo.FlinchDamage)
                {
                    // Counters are reset only if the state change is accepted.
                    if (RequestChangeState(State.FLINCH))
                    {
                        _currentWeakCount = 0;
                        _totalDamage = 0;
                        _isFlinch = true;
                    }
                }
                return;
            }

            //攻撃を受けた時の処理
            if (!isweak) { return; }
            if (_animator.GetBool("Pinch")) { return; }
            _currentWeakCount++;
            // Flinch happens on the hit after FlinchCount. Example: FlinchCount 3 means the fourth
            // weak hit.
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
        //体力が無くなったら死亡する
        else
        {
            // Reached from any state except DEAD and CONTINUE, which were turned away at the top.
            RequestChangeState(State.DEAD);
        }
    }

    /// <summary>
    /// ゲーム再開時処理
    /// </summary>
    public override void ReStartGameTime()
    {
        base.ReStartGameTime();
        _leafCutter.RestartLeaf();
        // Let SkillCoroutine carry on firing.
        _isStop = false;
        //嵐のパーティクル再開
        if (_stromParticle.isPaused && _isFun)
        {
            Debug.LogError("play");
            _stromParticle.Play(true);
        }
        //一時停止中ならパーティクルを再生する
        if (_wingParticle.isPaused)
        {
            _wingParticle.Play(true);
        }
    }

    /// <summary>
    /// ゲーム停止時処理
    /// </summary>
    /// <param name="isContinue">コンティニュー中か</param>
    public override void StopGameTime(bool isContinue)
    {
        base.StopGameTime(isContinue);
        _leafCutter.StopLeaf();
        _isStop = true;
        // The storm particles are paused only during an active storm, so ReStartGameTime won't
        // replay a finished one.
        if (_stromParticle.isPlaying && _isFun)
        {
            Debug.LogError("pause");
            _stromParticle.Pause(true);
        }
        if (_wingParticle.isPlaying)
        {
            _wingParticle.Pause(true);
        }
    }
}
