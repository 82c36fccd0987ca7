/*
 * Turns touch drags into bow shots for the player character and tracks her health, invincibility
 * window and attack level. PlayerController feeds touches into InputTouchBegan, InputTouchMoved
 * and InputTouchEnded. These move mikoState through WAIT, DRAW_LINE, CHARGEING, CHARGE_COMP and
 * SHOT_AFTER, while SetEndPos, SetMikoArm and CheckChargeState share startPos, endPos, length,
 * angle and shotVec and drive the Bow. Collision handlers call ReceiveDamage or
 * ChangeMikoAttackState, and Update counts down the invincibility window and the timed attack
 * changes queued in recastAttackStateList. SetMikoDless should run before input is handled, since
 * SetMikoArm reads the head transform and dress flag it sets.
 */
using System.Collections.Generic;
using TALLENEX.Miko;
using UnityEngine;
using UnityEngine.UI;

public class Miko : SingletonMonoBehaviour<Miko>
{
    /// <summary>
    /// Each value selects one way of deriving currentAttack in the currentAttackState setter; the
    /// numbers are explicit and do not follow the declaration order.
    /// </summary>
    public enum MikoAttackState
    {
        RISING = 2,
        NOMAL  = 1,
        DECREASE = 3,
    }

    public enum MikoState
    {
        NONE,
        WAIT,
        DRAW_LINE,
        CHARGEING,
        CHARGE_COMP,
        SHOT_AFTER,
        SKILL_OGI
    }

    /// <summary>
    /// UP is 0 and DOWN is 1 implicitly, which the opposite-type arithmetic in
    /// ChangeMikoAttackState depends on.
    /// </summary>
    public enum ChangeAttackType
    {
        UP,
        DOWN
    }

    [Header("デバッグ機能")]
    [SerializeField] private bool isDevilChargeAttack;

    [Header("<巫女の状態>")]
    [SerializeField] private MikoState mikoState;               //巫女の状態
    [SerializeField] private int currentAttack;　　　　　　　　　　//巫女の現在の攻撃力
    [SerializeField] private MikoAttackState _currentAttackState;   //巫女の攻撃力の状態
    [SerializeField] public Bow bow;
    [SerializeField] public int hp = 3;                    //巫女のHP
    [SerializeField] private Transform arm;
    [SerializeField] public Transform target;
    [SerializeField] private BoxCollider2D colMiko;             //巫女のBoxCollider
    [SerializeField] private Transform trIkHead;                //IKを適応させているblenderHeadのTransform
    [SerializeField] private Transform trIkHeadEndress;         //IKを適応させているエンドレスモードのblenderHeadのTransform
    [SerializeField] private GameObject patronPrefab;                   //被弾した時に出すエフェクトのパーティクル生成用
    [SerializeField] private ParticleSystem psMikoHitEffect;            //巫女が被弾した時のエフェクト
    [SerializeField] private ParticleSystem psShikigamiFoxEffect;       //式神キツネの付与用エフェクト
    [SerializeField] private ParticleSystem psShikigamiCarpEffect;      //式神コイの付与用エフェクト
    [SerializeField] private ParticleSystem psShikigamiTigerEffect;     //式神トラの付与用エフェクト
    /// <summary>
    /// Pending timed reversals of attack changes; at most one entry per ChangeAttackType exists,
    /// because RegisterRecastAttackState extends a matching entry instead of adding another.
    /// </summary>
    [SerializeField] private List<RecastAttackState> recastAttackStateList = new List<RecastAttackState>(); //変化スキル用のスキルリキャストを管理する為のList

    [Header("<設定用変数>")]
    [SerializeField] private float minLength = 3;       //矢を引くことができる距離　あくまでもラインを描いている時の長さ
    [SerializeField] private float maxChargeTime = 1;   //チャージする最大時間
    [SerializeField] private float maxShotAngle = 60;   //矢を打てる最大の角度
    [SerializeField] private float minShotAngle = -30;  //矢を打てる最小の角度
    [SerializeField] private float invincibleMaxTime = 2;   //被弾後の無敵時間
    [SerializeField, Range(0, 1)]private float decreaseAttackRate = 0.5f;   //攻撃力減少中の攻撃力の割合
    [SerializeField] private float recreaseAttackTime = 10;                  //雷玉による攻撃力低下のリキャスト時間
    
    private Vector3 startPos;           //スタート地点
    private Vector3 endPos;             //エンド地点
    private Vector3 shotVec;            //打つ方向
    /// <summary>
    /// Distance between startPos and endPos in the XY plane only, since both have z forced to 10.
    /// </summary>
    private float length;               //距離
    private float chargeTime;           //チャージ時間
    private float angle;                //角度

    #region 巫女攻撃
    /// <summary>現在の巫女の状態 </summary>
    public MikoState currentMikoState { get { return mikoState; } }
    /// <summary>巫女の現在の攻撃力 </summary>
    public int CurrentAttack { get { return currentAttack; } }
    /// <summary>巫女の基本の攻撃力 </summary>
    public int basicAttack { get; private set; }
    /// <summary>巫女の現在の攻撃力の割合 </summary>
    public MikoAttackState currentAttackState
    {
        // Assigning a state is what recomputes currentAttack from basicAttack, so basicAttack must
        // already be set. The int cast truncates: with basicAttack 5, DECREASE at rate 0.5 gives
        // 2, and RISING with an EffectRate of 1.5 gives 7.
        set
        {
            _currentAttackState = value;
            switch (_currentAttackState)
            {
                case MikoAttackState.RISING:
                    currentAttack = (int)(basicAttack * Shikigami.Instance.ShikigamiInfo.EffectRate);
                    break;
                case MikoAttackState.NOMAL:
                    currentAttack = basicAttack;
                    break;
                case MikoAttackState.DECREASE:
                    currentAttack = (int)(basicAttack * decreaseAttackRate);
                    break;
            }
        }
        get { return _currentAttackState; } 
    }
    #endregion //巫女攻撃
    
    #region 無敵について
    /// <summary>
    /// Set by ReceiveDamage and cleared by Update once invincibleMaxTime has passed with the
    /// collider disabled; while true, most hit handlers skip damage.
    /// </summary>
    public bool isInvincibleTime;       //巫女が無敵になるかどうか
    private float invincibleTime;       //無敵時間の時間
    #endregion //無敵について

    #region 巫女の服について
    /// <summary>
    /// Chooses which linear formula SetMikoArm uses for the head IK offset.
    /// </summary>
    private bool isNomalDless = true;
    #endregion

    private const string DECREASE_MIKO_ATTACK_INFO = "攻撃力減少中";
    
    #region Method
    private void Start() {
        // Goes through the property setter so currentAttack is recomputed from basicAttack rather
        // than left at the serialized value.
        currentAttackState = MikoAttackState.NOMAL;
    }

    /// <summary>巫女の情報をセット[スタート時に行う] </summary>
    public void SetMikoInfo() {
        UserData data = GameManager.Instance.UserData;
        // Both values are seeded from the same user value; later state changes derive
        // currentAttack from basicAttack alone.
        currentAttack = data.user_attack;
        basicAttack = data.user_attack;
        bow.SetBowInfo(data.bow_id);
    }

    /// <summary>巫女の服が何かでIKの位置を変える[スタート時に行う] </summary>
    public void SetMikoDless(bool isNomalDress)
    {
        isNomalDless = isNomalDress;
        // For the other dress the head transform is replaced, so SetMikoArm moves the endless-mode
        // head from then on.
        if (!isNomalDress) trIkHead = trIkHeadEndress;
        bow.SetMikoDress(isNomalDress);
    }
    
    #region コントローラーから呼ばれる
    /// <summary>巫女の操作が始まった時 </summary>
    public void InputTouchBegan() {
        // Accepting SHOT_AFTER lets a new draw begin during the after-shot motion; the SHOT_AFTER
        // guards in InputTouchEnded then keep the old motion's callback from resetting it.
        if (mikoState == MikoState.WAIT || mikoState == MikoState.SHOT_AFTER) {
            //↑ゲーム開始直前には操作できないようにするための条件分岐
            ChangeMikoState(MikoState.DRAW_LINE);
            DrawLineStart();
        }
    }
    
    /// <summary>巫女の操作中 </summary>
    public void InputTouchMoved() {
        // Nothing is updated before a draw starts or after StopMiko, and the arrow must exist to
        // be pulled and aimed.
        if (mikoState == MikoState.WAIT || mikoState == MikoState.NONE) return;
        if (bow.CheckNullNowArrow()) return;
        SetEndPos();
        SetMikoArm();
        CheckChargeState();
        // Aim and charge state are refreshed first; the trajectory preview appears only once
        // charging, and charge time grows only until CHARGE_COMP, so the completion sound in
        // ChargeSclae plays once per draw.
        if (mikoState == MikoState.DRAW_LINE) return;
        bow.DisplaySimulateLine(shotVec,length);
        if (mikoState == MikoState.CHARGE_COMP) return;
        ChargeSclae();
    }

    /// <summary>巫女の操作が終わった時 </summary>
    public void InputTouchEnded(System.Action callback) {
        if (mikoState == MikoState.WAIT || mikoState == MikoState.NONE) return;
        bow.SwichEffects(false);
        switch (mikoState) {
            // Released before the drag passed minLength: no shot is fired, the arrow is removed
            // and the callback runs at once.
            case MikoState.DRAW_LINE:
                bow.EraseArrow();
                StartMiko();
                callback();
                break;
            case MikoState.CHARGEING:
                AudioManager.Instance.PlayVoice("Voice_miko_shot");
                ChangeMikoState(MikoState.SHOT_AFTER);
                bow.ShotArrow(shotVec, currentAttack);
                // The reset waits for the after-shot motion and is skipped if the state has since
                // changed, for example to NONE by StopMiko or to DRAW_LINE by a new touch.
                bow.StartShotAfterMotion(() => {
                    if (mikoState != MikoState.SHOT_AFTER) return;
                    StartMiko();
                    callback();
                });
                break;
            case MikoState.CHARGE_COMP:
                AudioManager.Instance.PlayVoice("Voice_miko_charge_shot");
                ChangeMikoState(MikoState.SHOT_AFTER);
                // A full charge waits for the charge-shot callback before starting the same
                // after-shot motion.
                bow.ChargeShotArrow(shotVec, currentAttack, () => {
                    bow.StartShotAfterMotion(() => {
                        if (mikoState != MikoState.SHOT_AFTER) return;
                        StartMiko();
                        callback();
                    });
                });
                break;
        }
    }
    #endregion //コントローラーから呼ばれる

    #region ゲーム開始・停止・巫女の状態切り替え
    /// <summary>ラインを描くのを始める=チャージ開始 </summary>
    private void DrawLineStart() {
        startPos = Camera.main.ScreenToWorldPoint(AppUtil.GetTouchPosition());
        // Both ends get the same z, so the measured length ignores depth whatever z
        // ScreenToWorldPoint returns.
        startPos.z = 10;
        bow.DisplayArrow();
    }
    
    /// <summary>チャージ開始 </summary>
    private void ChargingStart() {
        bow.SwichEffects(true);
        // Charging restarts from zero each time the drag crosses minLength again.
        chargeTime = 0;
        bow.ChargeEffectUpdate(0);
    }

    /// <summary>ゲーム開始<br/>
    /// ・マウスがタップされた時に実行する処理の変数初期化とかを実行する関数     </summary>
    public void StartMiko()
    {
        ChangeMikoState(MikoState.WAIT);
        Init();
    }
    
    /// <summary>ゲーム終了 </summary>
    public void StopMiko() {
        bow.EraseArrow();
        // InputTouchBegan ignores NONE, so input stays off until StartMiko or ChangeMikoState sets
        // WAIT.
        ChangeMikoState(MikoState.NONE);
        Init();
    }

    /// <summary>巫女の状態を変える関数 </summary>
    public void ChangeMikoState(MikoState nextState) {
        mikoState = nextState;
    }
    #endregion //ゲーム開始・停止・巫女の状態切り替え

    #region 式神切り替え
    /// <summary>巫女の攻撃力の状態の切り替え </summary>
    /// <param name="type">上昇か減少か</param>
    /// <param name="time">リキャストタイム</param>
    /// <param name="callback">リキャスト終了後の動作</param>
    public void ChangeMikoAttackState(ChangeAttackType type, float time = 0, System.Action callback = null)
    {
        if (type == ChangeAttackType.UP) {
            switch (currentAttackState)
            {
                case MikoAttackState.RISING:    //攻撃力が上がっている状態の際は何もしない
                    break;
                case MikoAttackState.NOMAL:     //攻撃力が通常の際は攻撃力アップ
                    currentAttackState = MikoAttackState.RISING;
                    break;
                case MikoAttackState.DECREASE:  //攻撃力が減少中の時は通常攻撃に戻す
                    currentAttackState = MikoAttackState.NOMAL;
                    break;
            }
        } else if (type == ChangeAttackType.DOWN) {
            switch (currentAttackState)
            {
                case MikoAttackState.RISING:    //攻撃力が上がっている場合は通常に戻す
                    currentAttackState = MikoAttackState.NOMAL;
                    break;
                case MikoAttackState.NOMAL:     //攻撃力が通常の際は攻撃力ダウン
                    currentAttackState = MikoAttackState.DECREASE;
                    break;
                case MikoAttackState.DECREASE:  //攻撃力が低下中の場合は何もしない
                    break;
            }
        }
        // A zero time makes the change permanent; this is also how Update applies a finished
        // reversal without queueing another.
        if (time == 0) return;
        // (0 + 1) % 2 is 1 and (1 + 1) % 2 is 0, so UP maps to DOWN and DOWN to UP: a timed drop
        // schedules the raise that undoes it.
        ChangeAttackType reverseType = (ChangeAttackType)(((int)type + 1) % 2);
        RegisterRecastAttackState(reverseType, time, callback);
    }

    /// <summary>式神演出が入っている場合始める </summary>
    public void PlayShikigamiEffect() {
        // Only the effect for the active type is resumed, and only if it is paused, so an effect
        // stopped with StopShikigamiEffect(false) is not restarted here.
        if(Shikigami.Instance.IsShikigamiActive) {
            switch(Shikigami.Instance.ShikigamiInfo.ShikigamiType) {
                //・一時停止中のエフェクト(パーティクル)を再生再開する
                //・ShikigamiTypeが1ならキツネエフェクト2ならコイエフェクト3ならトラエフェクト
                case (int)ShikigamiType.SHIKIGAMI_FOX://キツネ
                    if(psShikigamiFoxEffect.isPaused) psShikigamiFoxEffect.Play();
                    break;
                case (int)ShikigamiType.SHIKIGAMI_CARP://コイ
                    if(psShikigamiCarpEffect.isPaused) psShikigamiCarpEffect.Play();
                    break;
                case (int)ShikigamiType.SHIKIGAMI_TIGER://トラ
                    if(psShikigamiTigerEffect.isPaused) psShikigamiTigerEffect.Play();
                    break;
            }
        }
    }

    /// <summary>式神演出を停止する </summary>
    /// <param name="isPause">trueなら再生中のエフェクトを一時停止、falseなら停止</param>
    public void StopShikigamiEffect(bool isPause = false)
    {
        //パーティクルを一度止めると消えてしまうので、一時停止(ポーズ)にする必要あり
        if (isPause) {
            if(psShikigamiFoxEffect.isPlaying)    psShikigamiFoxEffect.Pause();
            if (psShikigamiCarpEffect.isPlaying)  psShikigamiCarpEffect.Pause();
            if (psShikigamiTigerEffect.isPlaying) psShikigamiTigerEffect.Pause();
        } else {
            // Stop is applied to all three effects regardless of which one is playing.
            psShikigamiFoxEffect.Stop();
            psShikigamiCarpEffect.Stop();
            psShikigamiTigerEffect.Stop();
        }
    }
    #endregion

    /// <summary>変数の初期化 </summary>
    private void Init() {
        chargeTime = 0;
        shotVec = Vector2.zero;
        startPos = Vector3.zero;
        endPos = Vector3.zero;
        bow.SwichEffects(false);
    }
    
    /// <summary>チャージするかどうか確認する為の処理 </summary>
    private void CheckChargeState() {
        // Crossing minLength upward while still drawing starts charging; both checks cannot fire
        // in one call because their length conditions exclude each other.
        if (length > minLength && mikoState == MikoState.DRAW_LINE) {
            ChargingStart();
            ChangeMikoState(MikoState.CHARGEING);
        }
        // Pulling back under minLength from either charge state drops the charge entirely, so
        // charging restarts from zero.
        if (length < minLength && mikoState == MikoState.CHARGEING || length < minLength && mikoState == MikoState.CHARGE_COMP) {
            chargeTime = 0;
            bow.SwichEffects(false);
            ChangeMikoState(MikoState.DRAW_LINE);
        }
    }

    /// <summary>チャージのスケールアップ </summary>
    private void ChargeSclae() {
        //ビームの太さ変更(0~1)
        bow.ChargeEffectUpdate(chargeTime/maxChargeTime);
        // The ratio is sent before this frame's time is added, so the effect reaches 1 only
        // through the explicit call below. With maxChargeTime 1, about one second of drag held
        // past minLength completes the charge.
        chargeTime += Time.deltaTime;
        if (chargeTime > maxChargeTime) {
            AudioManager.Instance.PlaySE("SE_bow_charge_comp");
            bow.ChargeEffectUpdate(1);
            ChangeMikoState(MikoState.CHARGE_COMP);
        }
    }
    
    /// <summary>巫女の腕を角度に応じた角度を設定 </summary>
    public void SetMikoArm() {
        // The angle is clamped to [minShotAngle, maxShotAngle], -30 to 60 by default, and shotVec
        // is rebuilt only when clamping changed it; otherwise the vector from SetEndPos stands.
        if (angle > maxShotAngle) {
            angle = maxShotAngle;
            shotVec = Quaternion.Euler(0, 0, maxShotAngle) * Vector3.right;
        } else if (angle < minShotAngle) {
            angle = minShotAngle;
            shotVec = Quaternion.Euler(0, 0, minShotAngle) * Vector3.right;
        }
        arm.eulerAngles = new Vector3(0, 0, angle);
        // Head IK x follows the angle linearly: for the normal dress, 60 gives -0.5, 0 gives -0.1
        // and -30 gives 0.1; for the other dress, 60 gives 2.7 and -30 gives 3.45.
        float calcRate = isNomalDless ? -0.4f / maxShotAngle * angle - 0.1f : -0.5f / maxShotAngle * angle + 3.2f;
        trIkHead.localPosition = new Vector3(calcRate, trIkHead.localPosition.y,trIkHead.localPosition.z);
        bow.PullArrow(length);
    }
    
    /// <summary>エンド地点、距離、矢を打つ角度を設定する関数 </summary>
    private void SetEndPos() {
        endPos = Camera.main.ScreenToWorldPoint(AppUtil.GetTouchPosition());
        endPos.z = 10;
        length = (startPos - endPos).magnitude;
        angle = TALLENEX.Player.Calculation.GetAngle(endPos, startPos);
        // Short drags damp the angle toward zero: at length 5 an angle of 40 becomes 20, and from
        // length 10 upward the full angle is used.
        if (length<10f) {
            angle *= (length / 10);
        }

        shotVec = Quaternion.Euler(0, 0, angle) * Vector3.right;
    }
    
    /// <summary>
    /// Holds one pending attack change: updateTime counts up in Update, and once it exceeds
    /// recastTime, callback runs and changeType is applied.
    /// </summary>
    [System.Serializable]
    private class RecastAttackState
    {
        //引数として渡された秒数後に攻撃力を戻す処理を行うためのクラス
        //スキル効果を延長する際などに利用できる
        public float updateTime;
        public float recastTime;
        public ChangeAttackType changeType;
        public System.Action callback;
        
        public RecastAttackState(float recastTime, ChangeAttackType changeType, System.Action callback = null)
        {
            this.updateTime = 0;
            this.recastTime = recastTime;
            this.changeType = changeType;
            this.callback = callback;
        }
    }
    
    /// <summary>スキル効果リキャスト終了時の管理用Listに登録する関数 </summary>
    private void RegisterRecastAttackState(ChangeAttackType type, float time, System.Action callback = null)
    {
        // A matching entry is extended by adding time to recastTime, keeping its elapsed
        // updateTime and first callback while the new callback is dropped. Example: a bolt ball at
        // 0 s queues UP for 10 s, and a second at 4 s raises it to 20, so attack returns at 20 s.
        bool isSame = false;
        for(int i=0; i < recastAttackStateList.Count; i++)
        {
            //同じ種類のリキャストを複数仕掛けないように
            if (recastAttackStateList[i].changeType == type)
            {
                isSame = true;
                recastAttackStateList[i].recastTime += time;
            }
        }
        if(!isSame) recastAttackStateList.Add(new RecastAttackState(time, type, callback));
    }
    #endregion //Method

    #region CollisionDetection
    private void OnCollisionEnter2D(Collision2D col) {
        // Boss items are consumed on contact even while invincible, and they hurt only while the
        // boss is alive; this runs before the invincibility and zero-hp return below.
        if (col.gameObject.CompareTag("BossItem")) {
            ItemBase item = col.gameObject.GetComponent<ItemBase>();
            item.DeleteItem();
            if (!isInvincibleTime && !item.isBossDeath) ReceiveDamage();
        }
        if (isInvincibleTime || hp <= 0) return;

        if (col.gameObject.CompareTag("Enemy")) {
            ReceiveDamage();
            // The enemy that touched her is switched to its attack state after the damage is
            // applied.
            col.gameObject.GetComponent<Enemy>().State.SetState(Enemy.EnemyState.ATTACK);
        }
    }

    /// <summary>巫女がボス・雷・スキルアイテム雷玉に当たった時の当たり判定 </summary>
    private void OnTriggerEnter2D(Collider2D col) {
        // Boss contact costs 2 hp and is checked before the invincibility return.
        if (col.CompareTag("Boss")) ReceiveDamage(2);
        if (isInvincibleTime || hp <= 0) return;
        
        //ボスを無力化した場合、雷エフェクトと接触しても当たり判定を行わない
        if (col.CompareTag("Lightning")) {
            // The tagged collider sits on a child, so the Lightning component is read from its
            // parent.
            Lightning item = col.transform.parent.GetComponent<Lightning>();
            if (!item.IsInvalidation) {
                // Play receives Delete as its completion action, so the bolt is removed after it
                // finishes.
                item.Play(item.Delete);
                AudioManager.Instance.PlayVoice("Voice_miko_boss_hit");
                ReceiveDamage();
            } else {
                item.Delete();
            }
        }
        //雷玉に当たったら、リキャスト開始及び巫女の攻撃力低下
        if (col.CompareTag("BoltBall")) {
            col.transform.parent.gameObject.GetComponent<LightningBall>().Delete();
            GameController.Instance.gameUIController.DisplayMikoAttackInfo(DECREASE_MIKO_ATTACK_INFO);
            // Attack drops for recreaseAttackTime, and the queued raise erases the on-screen
            // message when it fires.
            ChangeMikoAttackState(ChangeAttackType.DOWN, recreaseAttackTime, () => {
                GameController.Instance.gameUIController.EraseMikoAttackInfo();
            });
        }
    }

    /// <summary>被弾処理 </summary>
    private void ReceiveDamage(int damage = 1) {
        // Every hit starts invincibility; Update counts it down only while colMiko is disabled,
        // which the end of this method ensures.
        isInvincibleTime = true;
        invincibleTime = 0;
        // hp is clamped at zero: hp 1 with damage 2 gives 0.
        hp = (hp - damage) < 0 ? hp = 0 : hp - damage;
        GameController.Instance.SetPlayerLifeUi(hp);
        // At zero hp the hit prefab and damage motion are skipped, while the sound and hit effect
        // still play.
        if (hp != 0) {
            Instantiate(patronPrefab, transform.position, Quaternion.identity);
            PlayerController.Instance.PlayMikoMotion(MikoMotion.MotionType.DAMAGE);
        }
        // The voice key ends with the remaining hp, such as Voice_miko_hit2 after dropping from 3
        // to 2.
        AudioManager.Instance.PlayVoice("Voice_miko_hit" + hp);
        AudioManager.Instance.PlaySE("SE_miko_hit");
        colMiko.enabled = false;
        psMikoHitEffect.Play();
    }
    #endregion //CollisionDetection

    /// <summary>無敵時間やリキャスト管理 </summary>
    private void Update() {
        // While time is stopped, neither the invincibility timer nor the recast timers advance.
        if (GameController.Instance.IsTimeStop) return;
        if (isInvincibleTime && !colMiko.enabled) {
            invincibleTime += Time.deltaTime;
            // With invincibleMaxTime 2, the collider returns on the first frame after 2 s of
            // unpaused time.
            if (invincibleTime > invincibleMaxTime) {
                colMiko.enabled = true;
                isInvincibleTime = false;
            }
        }
        
        #region ManageRecast
        for(int i=0; i < recastAttackStateList.Count; i++)
        {
            recastAttackStateList[i].updateTime += Time.deltaTime;
            if(recastAttackStateList[i].updateTime > recastAttackStateList[i].recastTime)
            {
                // The callback runs before the reversal is applied, so for a bolt ball the message
                // is erased just before attack returns to normal.
                recastAttackStateList[i].callback?.Invoke();
                //消す前に変えないと、配列要素数の矛盾が生まれうるタイミングが生まれるかも
                ChangeMikoAttackState(recastAttackStateList[i].changeType);
                recastAttackStateList.RemoveAt(i);
            }
        }
        #endregion //ManageRecast
    }
}
