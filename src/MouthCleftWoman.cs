/*
 * Boss state machine built on Boss. Awake registers start, update and exit handlers for each
 * state. Update applies pending state changes and then runs the current state's update, but skips
 * both during pause, skill product, continue modal and debug menu. From WAIT the boss either
 * attacks by throwing items or charges into a skill walk toward the target and back. Enough damage
 * during the charge makes it flinch. Animation events set _isCharge and _isSkill, which gate the
 * charge timer and the walk. Death awards score and sets a subjugated game state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MouthCleftWoman : Boss
{
    [SerializeField]
    Shooter _shooter = default;
    [SerializeField]
    GameObject _balloonPrefab = default;
    [SerializeField]
    float _walkSpeed;

    /// <summary>
    /// 最小発射距離
    /// </summary>
    [SerializeField]
    float _minShootRange;
    /// <summary>
    /// 最大発射距離
    /// </summary>
    [SerializeField]
    float _maxShootRange;

    Vector3 _startPosition;
    Vector3 _endPosition;

    /// <summary>
    /// Position recorded when a flinch starts, used as the lerp origin in UpdateFlinch.
    /// </summary>
    Vector3 _currentPosition;

    /// <summary>
    /// Set by the ReceiveAnimationStartSkill animation event; UpdateSkill moves the boss only while
    /// this is true.
    /// </summary>
    bool _isSkill;

    private void Awake()
    {
        //各ステート関数を初期化する
        StateAdd(State.IDLE, StartIdle, null, null);
        StateAdd(State.ENTRY, null, null, ExitEntry);
        StateAdd(State.WAIT, null, UpdateWait, null);
        StateAdd(State.CHARGE, StartCharge, UpdateCharge, ExitCharge);
        StateAdd(State.ATTACK, StartAttack, null, null);
        StateAdd(State.SKILL, StartSkill, UpdateSkill, ExitSkill);
        StateAdd(State.DAMAGE, StartDamage, null, null);
        StateAdd(State.FLINCH, StartFlinch, UpdateFlinch, ExitFlinch);
        StateAdd(State.CONTINUE, StartContinue, null, null);
        StateAdd(State.DEAD, StartDead, null, null);
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update()
    {
        var state = SingletonMonoBehaviour<GameController>.Instance.gameState.GetCurrentState();

        if (state == GameState.GAME_PAUSING || state == GameState.GAME_SKILL_PRODUCT || state == GameState.CONTINUE_MODAL || state == GameState.DEBUG_MENU)
        {
            return;
        }

        //ステートの切り替え
        ChangeState();

        //時間停止時何もしない
        if (SingletonMonoBehaviour<GameController>.Instance.IsTimeStop)
        {
            // During time stop, state changes still apply but no per-state update runs.
            return;
        }

        // _isContinue makes the CONTINUE request happen only once, the first time ShowAds is seen.
        if (!_isContinue)
        {
            if (SingletonMonoBehaviour<GameController>.Instance.ShowAds)
            {
                _isContinue = true;
                RequestChangeState(State.CONTINUE);
            }
        }

        //ステートごとの更新処理
        StateUpdate();
    }


    IEnumerator ShootCoroutine(int shootnum)
    {
        var currentnum = 0;
        // Fires shootnum items spaced by AttackInterval and stores each in _itemList. Every shot
        // gets its own random range between the minimum and maximum.
        while (shootnum > currentnum)
        {
            //撃ち出す
            var shootitem = _shooter.Shoot(_target.position, _attackPoint.position, Random.Range(_minShootRange, _maxShootRange));
            _itemList.Add(shootitem);
            currentnum++;
            yield return new WaitForSeconds(_bossInfo.AttackInterval);
        }
    }

    #region StateChangeFunction

    /// <summary>
    /// 待機
    /// </summary>
    void StartIdle()
    {
        //アニメーション再生
        _animator.SetTrigger("Appearance");

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_kutisake");
    }

    /// <summary>
    /// 登場演出関数
    /// </summary>
    void ExitEntry()
    {
        //ゲームスタート
        SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.GAME_PLAYING);

        // Sets the earliest time the first charge can start. For example, 12 s after level load
        // with TransitionChageTime 20, WAIT requests CHARGE after 32 s.
        _transitionChargeTime = Time.timeSinceLevelLoad + _bossInfo.TransitionChageTime;
    }

    /// <summary>
    /// 待機
    /// </summary>
    void UpdateWait()
    {
        _currentTime += Time.deltaTime;

        // Both requests can be made in the same frame; which one applies depends on
        // RequestChangeState.
        if (Time.timeSinceLevelLoad > _transitionChargeTime)
        {
            RequestChangeState(State.CHARGE);
        }
        // _currentTime is reset by StartAttack, StartCharge, ExitCharge and ExitSkill, so it
        // measures time since the last of these.
        if (_currentTime > _bossInfo.AttackTime)
        {
            //トリガーを立てる
            RequestChangeState(State.ATTACK);
        }
    }

    /// <summary>
    /// チャージ開始
    /// </summary>
    void StartCharge()
    {
        //累計ダメージ初期化
        _totalDamage = 0;
        //経過時間初期化
        _currentTime = 0;
        _isCharge = false;
        //アニメーション再生
        _animator.SetTrigger("Charge");
    }

    /// <summary>
    /// チャージ中
    /// </summary>
    void UpdateCharge()
    {
        // The charge timer does not start until the animation event sets _isCharge.
        if (!_isCharge)
        {
            return;
        }
        //経過時間カウント
        _currentTime += Time.deltaTime;
        //チャージ開始から一定時間経過でスキルへ移行
        if (_currentTime > _bossInfo.ChargeTime)
        {
            RequestChangeState(State.SKILL);
        }
    }

    /// <summary>
    /// チャージ終了処理
    /// </summary>
    void ExitCharge()
    {
        //チャージエフェクトの再生を止めてリセットする
        _psCharge.Stop();
        _psCharge.Clear();

        //ひるみコリジョンが残ってたら無効化する
        FlinchCollision.SetActive(false);

        // The charge cooldown restarts whenever CHARGE ends, whether it goes on to the skill or to
        // a flinch.
        _transitionChargeTime = Time.timeSinceLevelLoad + _bossInfo.TransitionChageTime;
        _isCharge = false;
        _currentTime = 0;
    }

    //充電開始
    void ReceiveAnimationStartCharge()
    {
        // If the state has already left CHARGE, for example through a flinch, a late animation
        // event is ignored.
        if (CurrentState != State.CHARGE)
        {
            return;
        }

        //チャージ中のエフェクトの再生
        _psCharge.Play();
        _isCharge = true;
    }

    /// <summary>
    /// 攻撃開始
    /// </summary>
    void StartAttack()
    {
        //経過時間の初期化
        _currentTime = 0;
        //アニメーション再生
        _animator.SetTrigger("Attack");
    }

    /// <summary>
    /// 攻撃
    /// </summary>
    void ReceiveAnimationAttack()
    {
        // In every state except DEAD the throw still happens when this event arrives.
        if (CurrentState == State.DEAD)
        {
            return;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_throw");
        //くちさけアイテムを投げる
        StartCoroutine(ShootCoroutine(_bossInfo.ThrowNumber));
    }

    /// <summary>
    /// スキル開始
    /// </summary>
    void StartSkill()
    {
        //アニメーション再生
        _animator.SetTrigger("Skill");

        _isSkill = false;
        _currentTime = 0;
    }

    void UpdateSkill()
    {
        if (!_isSkill)
        {
            return;
        }

        _currentTime += Time.deltaTime;

        // _walkSpeed is the duration of the walk in seconds, so a larger value means a slower
        // walk. With _walkSpeed 2 the boss is halfway after 1 s.
        var rate = (_currentTime / _walkSpeed);
        transform.position = Vector3.Lerp(_startPosition, _endPosition, rate);

        // Once rate reaches 1 the Return animation is triggered and movement stops at
        // _endPosition.
        if (rate >= 1f)
        {
            _animator.SetTrigger("Return");
            _isSkill = false;
        }
    }


    /// <summary>
    /// スキル終了
    /// </summary>
    void ExitSkill()
    {
        //再生時間を戻す
        _currentTime = 0;
        //累計ダメージを戻す
        _totalDamage = 0;
    }

    void ReceiveAnimationStartSkill()
    {
        _isSkill = true;
    }

    #endregion

    //ダメージ処理
    void StartDamage()
    {
        //アニメーション再生
        _animator.SetTrigger("Damage");
    }

    void StartContinue()
    {
        //アニメーション再生
        _animator.SetTrigger("Continue");
    }

    void ReceiveAnimationExitContinue()
    {
        //風船を生成
        Instantiate(_balloonPrefab, transform.position, Quaternion.identity);
        // The balloon is spawned where the boss stood, and the boss then snaps back to its start
        // position.
        transform.position = _startPosition;
    }

    /// <summary>
    /// ひるみ処理
    /// </summary>
    void StartFlinch()
    {
        //今の座標を記録
        _currentPosition = transform.position;

        //ひるみコリジョンを有効化
        FlinchCollision.SetActive(true);

        //アニメーション再生
        _animator.SetTrigger("Flinch");
    }

    void UpdateFlinch()
    {
        if(CurrentState != State.SKILL)
        {
            return;
        }

        //スキル開始地点に戻す
        transform.position = Vector3.Lerp(_currentPosition, _startPosition, _animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
    }

    void ExitFlinch()
    {
        //ひるみコリジョンを無効化
        FlinchCollision.SetActive(false);
        _isFlinch = false;
        _currentWeakCount = 0;
    }

    /// <summary>
    /// 死亡処理
    /// </summary>
    void StartDead()
    {
        // A death away from the start position, such as mid-walk, plays the Continue animation
        // with ContinueFromDead set instead of Dead.
        if (Vector3.Distance(transform.position, _startPosition) > 0.1f)
        {
            _animator.SetTrigger("Continue");
            _animator.SetBool("ContinueFromDead", true);
        }
        else
        {
            _animator.SetTrigger("Dead");
        }

        //コルチン停止
        StopAllCoroutines();

        // MapType 5 sets BOSS_NOMAL_SUBJURED; every other map type sets BOSS_SUBJURED.
        if (SingletonMonoBehaviour<GameManager>.Instance.StageInfo.MapType != 5)
        {
            //勝利
            SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.BOSS_SUBJURED);
        }
        else
        {
            //勝利
            SingletonMonoBehaviour<GameController>.Instance.gameState.SetState(GameState.BOSS_NOMAL_SUBJURED);
        }

        SingletonMonoBehaviour<GameController>.Instance.AddScore(_status.Exp);
        SingletonMonoBehaviour<GameController>.Instance.gameScore.AddEnemyDethCount(_bossInfo.EnemyID);

        FlinchCollision.DeleteArrow();
        _weakPoint.DeleteArrow();
        _status.HpIndeicate.SetColor(TALLENEX.Color.ACColor.transparent);
    }

    public override void ReceiveAnimationExitDead()
    {
        // The flag is cleared before base handling, so the next death starts with it false.
        _animator.SetBool("ContinueFromDead", false);
        base.ReceiveAnimationExitDead();
    }

    void RecevieAnimationDeadSE()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_enemy_balloon");
    }

    public override void Initialize(Master.BossInfo bossinfo, Master.EnemyInfo enemyinfo, Transform parent)
    {
        base.Initialize(bossinfo, enemyinfo, parent);
        // Boss info overrides the serialized walk duration.
        _walkSpeed = bossinfo.GeneralParam01;

        // The start is captured here and later reused by the skill walk, the flinch return, the
        // continue reset and the death position check.
        _startPosition = transform.position;
        _endPosition = _target.position;
        _endPosition.y = transform.position.y;

        // The walk target sits 30 units left of the target at the boss's own height. For example,
        // boss (10,2) and target (5,-1) give end (-25,2).
        _endPosition.x -= 30.0f;
    }

    /// <summary>
    /// ダメージを受ける処理
    /// </summary>
    public override void TakeDamage(int damage, bool isweak = false)
    {
        //既に死亡している場合はリターン
        if (CurrentState == State.DEAD || CurrentState == State.CONTINUE)
        {
            // Returns before DamageController is called, so no damage number is shown in DEAD or
            // CONTINUE.
            return;
        }

        //ダメージ処理
        SingletonMonoBehaviour<DamageController>.Instance.Add(damage, transform.position);

        //ボスの体力が0以上の場合
        var hp = _status.Damage(damage);
        // At 0 HP or below, DEAD is requested. Otherwise the reaction below depends on the current
        // state.
        if (hp > 0)
        {
            // In these states HP is still lost, but the boss shows no reaction.
            if (CurrentState == State.DAMAGE || CurrentState == State.SKILL || CurrentState == State.ATTACK || CurrentState == State.PINCHIATTACK)
            {
                return;
            }
            if (CurrentState == State.FLINCH)
            {
                return;
            }
            //チャージ中は累計ダメージでひるむ
            if (CurrentState == State.CHARGE || CurrentState == State.SKILL)
            {
                // The flinch needs damage strictly above FlinchDamage. For example, with
                // FlinchDamage 100, hits of 60 and then 50 total 110 and cause a flinch.
                _totalDamage += damage;

                if (_totalDamage > _bossInfo.FlinchDamage)
                {
                    // Counters reset only if the flinch request is accepted; otherwise the total
                    // keeps growing.
                    if (RequestChangeState(State.FLINCH))
                    {
                        //ひるみカウントをリセット
                        _currentWeakCount = 0;
                        _totalDamage = 0;

                        _isFlinch = true;
                    }
                }
                return;
            }

            //ひるみリアクションをとらない場合リターン
            if (!isweak)
            {
                return;
            }

            //ひるみカウント計算
            _currentWeakCount++;
            //ひるみ発生
            if (_currentWeakCount > _bossInfo.FlinchCount)
            {
                // The count must exceed FlinchCount. For example, FlinchCount 3 means the fourth
                // weak hit causes a flinch.
                if (RequestChangeState(State.FLINCH))
                {
                    //ひるみカウントをリセット
                    _currentWeakCount = 0;
                    _isFlinch = true;
                }
                return;
            }

            //ダメージreアクションのトリガーを立てる
            RequestChangeState(State.DAMAGE);
        }
        //ボスの体力が0以下の場合
        else
        {
            //死亡トリガーを立てる
            RequestChangeState(State.DEAD);
        }
    }
}
