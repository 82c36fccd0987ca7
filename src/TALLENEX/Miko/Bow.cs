/*
 * Drives the miko's bow: an arrow from the pool is nocked at arrowPoint, pulled back by the drag
 * length, then fired alone or as a charged spread and volley whose pattern comes from the equipped
 * BowInfo's type. nowArrow is the shared state: every shot or erase clears it, so DisplayArrow
 * must run again before the next pull, aim line or shot. The aim line, charge particles and string
 * are redrawn from these same fields. StopGameTime and ReStartGameTime pause and resume the pool's
 * flying arrows and the effects, and WaitGameTime lets the coroutines count only running game
 * time.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TALLENEX.Miko
{
    /// <summary>
    /// 巫女の弓<br/>
    /// 矢をつがえる・引く・放つ、照準線と溜めエフェクト、弦の描画、ゲームタイムの停止を管理する
    /// </summary>
    public class Bow : MonoBehaviour
    {
        [Header("<矢>")]
        [SerializeField] private ArrowPool arrowPool;           //矢のプール
        [SerializeField] private Transform arrowPoint;          //矢をつがえる位置(弓の子、腕と一緒に回る)
        [SerializeField] private float shotSpeed = 40;          //矢を放つ力(Impulse、質量1なら初速)
        /// <summary>
        /// Also sets how many aim dots show: a drag of half this length shows half of
        /// trSimulateDots, rounded down.
        /// </summary>
        [SerializeField] private float maxPullLength = 10;      //この長さ以上ドラッグすると引き切り
        [SerializeField] private float maxPullDistance = 1;     //引き切った時に矢が下がる距離
        [SerializeField] private float arrowTailOffset = 0;     //矢の位置から矢筈(弦をかける所)までの距離

        [Header("<溜め撃ち>")]
        [SerializeField] private float spreadAngle = 10;        //拡散する矢同士の角度
        [SerializeField] private float continuousInterval = 0.15f;  //連射の間隔
        [SerializeField] private float shotAfterTime = 0.5f;    //矢を放った後の残心の時間

        [Header("<弦>")]
        [SerializeField] private Transform trBowTop;            //弦の上端
        [SerializeField] private Transform trBowBottom;         //弦の下端
        [SerializeField] private Transform trStringTop;         //上側の弦(横1ユニット、中心基点のスプライト)
        [SerializeField] private Transform trStringBottom;      //下側の弦

        [Header("<照準線>")]
        [SerializeField] private GameObject objSimulateLine;    //照準線の親
        [SerializeField] private Transform[] trSimulateDots;    //照準線の点
        [SerializeField] private float simulateDotTime = 0.08f; //点と点の間の飛行時間
        [SerializeField] private float minDotScale = 0.5f;      //溜め始めの点の大きさ
        [SerializeField] private float maxDotScale = 1.5f;      //溜め終わりの点の大きさ

        [Header("<エフェクト>")]
        [SerializeField] private ParticleSystem psCharge;       //溜め中のエフェクト
        [SerializeField] private ParticleSystem psChargeComp;   //溜め完了のエフェクト

        [Header("<衣装>")]
        [SerializeField] private GameObject objNomalDress;      //巫女服の時の弓まわり
        [SerializeField] private GameObject objEndlessDress;    //学生服の時の弓まわり

        /// <summary>
        /// Stays null until SetBowInfo finds a row, and ChargeShotCoroutine reads it directly, so a
        /// bow must be set before a charged shot.
        /// </summary>
        private Master.BowInfo bowInfo;     //装備中の弓
        private Arrow nowArrow;             //つがえている矢
        /// <summary>
        /// Only ChargeEffectUpdate sets a value above 0; SwichEffects resets it, and
        /// DisplaySimulateLine reads it for the dot size.
        /// </summary>
        private float chargeRate;           //溜めの割合(0~1)
        private bool isTimeStop;            //ゲームタイム停止中か
        private int shotAfterCount;         //残心の世代(新しい残心が始まったら古いものは呼ばない)

        /// <summary>装備中の弓の情報 </summary>
        public Master.BowInfo BowInfo { get { return bowInfo; } }

        #region 弓の設定
        /// <summary>弓の情報をセット(マスタに無いIDなら今の弓のまま) </summary>
        public void SetBowInfo(int bowId)
        {
            // global:: is needed because inside this class the name Bow means this MonoBehaviour,
            // not the master table.
            Master.BowInfo info = global::Master.Bow.Instance.GetBow(bowId);
            if (info != null) bowInfo = info;
        }

        /// <summary>巫女の衣装に合わせて弓まわりの見た目を切り替える </summary>
        public void SetMikoDress(bool isNormalDress)
        {
            objNomalDress.SetActive(isNormalDress);
            objEndlessDress.SetActive(!isNormalDress);
        }
        #endregion

        #region 矢
        /// <summary>矢をつがえていないか </summary>
        public bool CheckNullNowArrow()
        {
            return nowArrow == null;
        }

        /// <summary>矢をつがえる </summary>
        public void DisplayArrow()
        {
            // Only a missing arrow is fetched from the pool, so repeated calls reattach and show
            // the same arrow instead of taking more.
            if (nowArrow == null) nowArrow = arrowPool.GetInstance().Value;
            nowArrow.SetParent(arrowPoint);
            nowArrow.Display();
        }

        /// <summary>ドラッグの長さに応じて矢を引く </summary>
        public void PullArrow(float length)
        {
            if (nowArrow == null) return;
            // The drag is divided by maxPullLength and capped at 1 before scaling: with the
            // defaults 10 and 1, a drag of 4 pulls 0.4 and any drag of 10 or more pulls 1.
            nowArrow.Pull(Mathf.Min(length / maxPullLength, 1) * maxPullDistance);
        }

        /// <summary>つがえている矢を消す </summary>
        public void EraseArrow()
        {
            objSimulateLine.SetActive(false);
            if (nowArrow == null) return;
            nowArrow.Reset();
            nowArrow = null;
        }

        /// <summary>通常の矢を放つ </summary>
        public void ShotArrow(Vector3 shotVec, int attack)
        {
            objSimulateLine.SetActive(false);
            if (nowArrow == null) return;
            // The field is cleared before firing, so PullArrow and DrawBowString stop following
            // the arrow once it flies; a normal shot passes the attack through unscaled.
            Arrow arrow = nowArrow;
            nowArrow = null;
            FireArrow(arrow, arrow.transform.position, shotVec, attack, BowType.NOMAL);
        }

        /// <summary>溜め撃ち<br/>
        /// 弓の種類に応じて拡散・連射し、攻撃力は弓の攻撃力倍率をかける。撃ち終わったらcallback </summary>
        public void ChargeShotArrow(Vector3 shotVec, int attack, Action callback)
        {
            objSimulateLine.SetActive(false);
            // With nothing nocked the callback still runs at once, so the caller is never left
            // waiting.
            if (nowArrow == null) {
                callback?.Invoke();
                return;
            }
            Arrow arrow = nowArrow;
            nowArrow = null;
            StartCoroutine(ChargeShotCoroutine(arrow, shotVec, attack, callback));
        }

        /// <summary>矢を放った後の残心。終わったらcallback(新しい残心が始まったら呼ばない) </summary>
        public void StartShotAfterMotion(Action callback)
        {
            // Each call bumps the counter and hands the new value to its coroutine; an older
            // coroutine that wakes with a stale value ends without its callback, e.g. two calls
            // 0.2 s apart carry 1 and 2 and only the second callback runs.
            shotAfterCount++;
            StartCoroutine(ShotAfterCoroutine(shotAfterCount, callback));
        }

        private IEnumerator ChargeShotCoroutine(Arrow firstArrow, Vector3 shotVec, int attack, Action callback)
        {
            // A type of NONE is treated as a normal bow, which gives spread 1 and volley 1.
            BowType type = (BowType)bowInfo.BowType;
            if (type == BowType.NONE) type = BowType.NOMAL;
            // The cast truncates toward zero: attack 15 with AttackRate 1.5 gives 22.
            int chargeAttack = (int)(attack * bowInfo.AttackRate);
            int spread;
            int volley;
            GetChargePattern(type, out spread, out volley);
            // Every arrow of every volley starts from where the first arrow was when the charge
            // was released, even if the bow moves between volleys.
            Vector3 origin = firstArrow.transform.position;

            for (int v = 0; v < volley; v++) {
                // The first volley fires at once; each later one waits continuousInterval of
                // running game time, so a pause lengthens the gap.
                if (v > 0) yield return WaitGameTime(continuousInterval);
                for (int i = 0; i < spread; i++) {
                    Arrow arrow = (v == 0 && i == 0) ? firstArrow : TakeArrow();
                    // 中央から左右交互に広げる(0, +1, -1, +2, -2 ...)
                    int step = (i + 1) / 2 * (i % 2 == 1 ? 1 : -1);
                    // The rotation is about z, so with spread 3 and spreadAngle 10 the arrows
                    // leave at 0, +10 and -10 degrees from shotVec.
                    Vector3 dir = Quaternion.Euler(0, 0, step * spreadAngle) * shotVec;
                    FireArrow(arrow, origin, dir, chargeAttack, type);
                }
            }
            // The callback runs once the last volley has been fired, not when the arrows land.
            callback?.Invoke();
        }

        private IEnumerator ShotAfterCoroutine(int count, Action callback)
        {
            yield return WaitGameTime(shotAfterTime);
            if (count != shotAfterCount) yield break;
            callback?.Invoke();
        }

        /// <summary>弓の種類ごとの溜め撃ち(1回の本数, 連射回数) </summary>
        private static void GetChargePattern(BowType type, out int spread, out int volley)
        {
            // Both default to 1, so NOMAL and any type not listed fire a single arrow once.
            spread = 1;
            volley = 1;
            switch (type) {
                case BowType.DIFFUSION:
                case BowType.DIFFUSION_THROUGH:   spread = 3; break;
                case BowType.HIGH_DIFFUSION:      spread = 5; break;
                case BowType.SUPER_DIFFUSION:     spread = 7; break;
                case BowType.CONTINUOUS:
                case BowType.THROUGH_CONTINUOS:   volley = 3; break;
                case BowType.HIGH_CONTINUOS:      volley = 5; break;
                case BowType.DIFFUSION_CONTINUOS: spread = 3; volley = 3; break;
                // Patterns multiply: TRANSCEDENCE fires 5 arrows in each of 3 volleys, 15 in all,
                // each with the full charged attack.
                case BowType.TRANSCEDENCE:        spread = 5; volley = 3; break;
            }
        }

        /// <summary>プールから矢を1本出す </summary>
        private Arrow TakeArrow()
        {
            var arrow = arrowPool.GetInstance().Value;
            // Unlike DisplayArrow, the arrow is not parented to arrowPoint here, because FireArrow
            // places it right away.
            arrow.Display();
            return arrow;
        }

        /// <summary>矢を弓から離してプールの下で飛ばす </summary>
        private void FireArrow(Arrow arrow, Vector3 position, Vector3 dir, int attack, BowType type)
        {
            // Normalising makes the launch speed depend only on shotSpeed, not on the length of
            // shotVec.
            dir = dir.normalized;
            // 飛んだ後にリセットされたらプールへ戻るようにする
            arrow.SetParent(arrowPool.transform);
            arrow.transform.SetParent(arrowPool.transform);
            arrow.transform.position = position;
            // GetAngle turns the arrow so its local +x points along dir.
            arrow.transform.rotation = Quaternion.Euler(0, 0, GetAngle(dir));
            arrow.Shot(dir, shotSpeed, attack, type);
            // Counts one attack per arrow fired, so a charged shot of 5 by 3 adds 15; with a null
            // gameScore nothing is counted.
            var score = GameController.Instance.gameScore;
            if (score != null) score.AddArrowAttackCount();
        }
        #endregion

        #region 照準線・溜めエフェクト
        /// <summary>矢の飛ぶ軌道を点で表示する(引いた長さほど長く、溜めるほど太く) </summary>
        public void DisplaySimulateLine(Vector3 shotVec, float length)
        {
            if (nowArrow == null) return;
            objSimulateLine.SetActive(true);
            Rigidbody2D rd = nowArrow.GetComponent<Rigidbody2D>();
            // The preview mirrors an impulse on the Rigidbody2D: start speed is shotSpeed divided
            // by mass, with mass 1 when there is no body or a non-positive mass, e.g. 40 and mass
            // 2 give 20.
            float mass = (rd != null && rd.mass > 0) ? rd.mass : 1;
            Vector3 velocity = shotVec.normalized * (shotSpeed / mass);
            Vector3 gravity = Physics2D.gravity;
            Vector3 origin = nowArrow.transform.position;
            // With 10 dots and maxPullLength 10, a drag of 3.5 gives floor(3.5) = 3 visible dots;
            // hidden dots are still moved and scaled.
            int visibleCount = Mathf.FloorToInt(Mathf.Min(length / maxPullLength, 1) * trSimulateDots.Length);
            // Size grows linearly with the charge: chargeRate 0.5 with the defaults 0.5 and 1.5
            // gives scale 1.
            float scale = Mathf.Lerp(minDotScale, maxDotScale, chargeRate);
            for (int i = 0; i < trSimulateDots.Length; i++) {
                Transform dot = trSimulateDots[i];
                dot.gameObject.SetActive(i < visibleCount);
                float t = (i + 1) * simulateDotTime;
                // Each dot is the projectile position at t = (i+1)·simulateDotTime from p = p0 +
                // v·t + ½·g·t², so the first dot is already one step ahead of the arrow.
                dot.position = origin + velocity * t + gravity * (0.5f * t * t);
                dot.localScale = Vector3.one * scale;
            }
        }

        /// <summary>溜めの割合(0~1)を反映する。1で溜め完了エフェクト </summary>
        public void ChargeEffectUpdate(float rate)
        {
            // A negative rate becomes 0 and anything above 1 becomes 1.
            chargeRate = Mathf.Max(0, Mathf.Min(rate, 1));
            // The isPlaying check starts the completion effect once while the charge stays full
            // instead of restarting it on every call.
            if (chargeRate >= 1 && !psChargeComp.isPlaying) psChargeComp.Play();
        }

        /// <summary>溜めエフェクトのON/OFF。OFFの時は照準線も消す </summary>
        public void SwichEffects(bool isOn)
        {
            chargeRate = 0;
            if (isOn) {
                // Only the charging effect starts here; the completion effect waits for
                // ChargeEffectUpdate to reach 1.
                psCharge.Play();
            } else {
                psCharge.Stop();
                psChargeComp.Stop();
                objSimulateLine.SetActive(false);
            }
        }
        #endregion

        #region 弦
        /// <summary>弓の両端から矢筈(矢が無ければ矢をつがえる位置)へ弦を張る </summary>
        public void DrawBowString()
        {
            Vector3 nock = arrowPoint.position;
            if (nowArrow != null && nowArrow.gameObject.activeSelf) {
                // The nock sits arrowTailOffset back along the arrow's local +x, so the string
                // follows a pulled arrow; with no shown arrow it meets at arrowPoint.
                nock = nowArrow.transform.position - nowArrow.transform.rotation * Vector3.right * arrowTailOffset;
            }
            PlaceString(trStringTop, trBowTop.position, nock);
            PlaceString(trStringBottom, trBowBottom.position, nock);
        }

        /// <summary>2点の間に弦を1本置く </summary>
        private static void PlaceString(Transform str, Vector3 from, Vector3 to)
        {
            Vector3 diff = to - from;
            str.position = (from + to) * 0.5f;
            str.rotation = Quaternion.Euler(0, 0, GetAngle(diff));
            float parentScale = str.parent != null ? str.parent.lossyScale.x : 1;
            // The sprite is one unit wide and centred, so it goes at the midpoint and is stretched
            // to the segment length divided by the parent's world x scale: length 3 under a parent
            // scaled 2 gives local x 1.5.
            str.localScale = new Vector3(diff.magnitude / parentScale, str.localScale.y, str.localScale.z);
        }
        #endregion

        #region ゲームタイム
        /// <summary>ゲームタイム停止: 出ている矢と溜めエフェクトを一時停止 </summary>
        public void StopGameTime()
        {
            // The flag makes repeated calls do nothing; only the first one pauses arrows and
            // effects.
            if (isTimeStop) return;
            isTimeStop = true;
            // Only arrows active in the pool at this moment are paused; an arrow fired later is
            // not stopped here.
            var list = arrowPool.GetActiveClassList();
            for (int i = 0; i < list.Count; i++) {
                list[i].StopGameTime();
            }
            // Particles are paused only when playing, so the isPaused checks in ReStartGameTime
            // resume just what was paused.
            if (psCharge.isPlaying) psCharge.Pause();
            if (psChargeComp.isPlaying) psChargeComp.Pause();
        }

        /// <summary>ゲームタイム再開: 一時停止したものを再開 </summary>
        public void ReStartGameTime()
        {
            if (!isTimeStop) return;
            isTimeStop = false;
            var list = arrowPool.GetActiveClassList();
            for (int i = 0; i < list.Count; i++) {
                list[i].ReStartGameTime();
            }
            if (psCharge.isPaused) psCharge.Play();
            if (psChargeComp.isPaused) psChargeComp.Play();
        }

        /// <summary>ゲームタイム停止中は進まない待ち時間 </summary>
        private IEnumerator WaitGameTime(float seconds)
        {
            float time = 0;
            while (time < seconds) {
                yield return null;
                // Reads GameController's flag, not this Bow's isTimeStop; the wait can run past
                // seconds by up to one frame's deltaTime.
                if (!GameController.Instance.IsTimeStop) time += Time.deltaTime;
            }
        }
        #endregion

        /// <summary>右向きを0度とした角度 </summary>
        private static float GetAngle(Vector3 vec)
        {
            // Dividing by Deg2Rad equals multiplying by Rad2Deg; the result is in -180..180 with
            // +x as 0.
            return Mathf.Atan2(vec.y, vec.x) / Mathf.Deg2Rad;
        }
    }
}
