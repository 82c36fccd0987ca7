/*
 * Pooled ball projectile launched by an impulse. Initialize places it at a DrumInfo position,
 * detaches it and gives its particle systems consecutive sorting orders from the start layer.
 * Update reassigns those orders once, from the end layer, after the switch time. Arrows that hit
 * it stick as children and each counts as one damage. Enough hits or touching a "Barrier" calls
 * Delete, which stops the particles, resets the arrows and returns the ball inactive to its
 * parent. A game pause freezes it by saving its velocity and making the body kinematic.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightningBall : MonoBehaviour
{
    [SerializeField]
    Rigidbody2D _rb2D = default;
    [SerializeField]
    ParticleSystem _psDamage = default;
    [SerializeField]
    ParticleSystem[] _particles = default;
    [SerializeField]
    int _lifeNumber;

    Transform _parent;

    int _currentLife;

    /// <summary>
    /// 経過時間
    /// </summary>
    float _currentTime;

    /// <summary>
    /// レイヤー切り替え後のlayerナンバー
    /// </summary>
    int _endLayer;

    /// <summary>
    /// 切り替え時間
    /// </summary>
    float _swithLayerTime;

    /// <summary>
    /// Velocity saved on pause and restored by ReStartGameTime.
    /// </summary>
    Vector2 _saveVelocity;

    List<Arrow> _arrowList = new List<Arrow>();

    /// <summary>
    /// 更新処理
    /// </summary>
    void Update()
    {
        //レイヤー切り替え済みの場合リターン
        if (_endLayer == -1)
        {
            // -1 marks the layer switch as already done, so Update does nothing more until the
            // next Initialize.
            return;
        }

        //一定時間が経過したらレイヤーを切り替える
        _currentTime += Time.deltaTime;
        if (_currentTime > _swithLayerTime)
        {
            ParticleSystemRenderer ren = null;
            // Each particle system gets the next order. For example, end layer 10 with three
            // systems gives 10, 11 and 12.
            int layer = _endLayer;
            foreach (var item in _particles)
            {
                ren = item.GetComponent<ParticleSystemRenderer>();
                ren.sortingOrder = layer;
                layer++;
            }
            // Set to -1 so the switch happens only once per Initialize.
            _endLayer = -1;
        }
    }

    /// <summary>
    /// 当たり判定処理
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter2D(Collider2D other)
    {
        //矢と接触
        if (other.gameObject.tag == "Arrow")
        {
            var arrow = other.gameObject.GetComponent<Arrow>();

            //掴まれている矢は生成不可
            if (arrow.IsFlip)
            {
                // A grabbed arrow is ignored completely: it neither sticks nor deals damage.
                return;
            }
            //矢を停止させる
            arrow.Stop(false);
            //自身の子にする
            other.transform.SetParent(transform);

            // Recorded so Delete can reset the arrow later.
            _arrowList.Add(arrow);

            //到着時処理呼び出し              
            if (Damage())
            {
                // On the destroying hit the damage effect is not played.
                Delete();
            }
            else
            {
                //エフェクトの再生処理
                _psDamage.Play();
            }
        }
        else if (other.gameObject.CompareTag("Barrier"))
        {
            Delete();
        }
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="info">位置やレイヤー情報</param>
    public void Initialize(KishinDrum.DrumInfo info)
    {
        // Saved before detaching so Delete can reparent the ball.
        _parent = transform.parent;
        transform.position = info._position;

        _currentLife = _lifeNumber;

        //親と子の関係を無くす
        transform.parent = null;

        //レイヤー切り替え情報を付与
        _endLayer = info._endLayer;
        _swithLayerTime = info._swithLayerTime;
        _currentTime = 0;

        ParticleSystemRenderer ren = null;
        int layer = info._startLayer;
        foreach (var item in _particles)
        {
            ren = item.GetComponent<ParticleSystemRenderer>();
            ren.sortingOrder = layer;
            layer++;
            // Initialize does not touch the Rigidbody; Shot supplies the motion and Delete zeroes
            // the velocity.
            item.Play();
        }
    }

    /// <summary>
    /// アイテムの消去
    /// </summary>
    public void Delete()
    {
        foreach (var item in _particles)
        {
            item.Stop();
        }
        _rb2D.velocity = Vector2.zero;

        //くっ付いている矢も削除
        foreach (var arrow in _arrowList)
        {
            if (arrow == null)
            {
                continue;
            }
            arrow.Reset();
        }
        _arrowList.Clear();

        transform.parent = _parent;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 発射処理
    /// </summary>
    /// <param name="start">発射位置</param>
    /// <param name="end">終了位置</param>
    /// <param name="speed">速さ</param>
    public void Shot(Vector3 start, Vector3 end, float speed)
    {
        var diff = end - start;
        var rad = Mathf.Atan2(diff.y, diff.x);

        var force = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));

        // Only the direction is used, not the distance. For example, start (0,0) and end (0,-2)
        // give an angle of -π/2 and force (0,-1) × speed.
        _rb2D.AddForce(force * speed, ForceMode2D.Impulse);
    }

    /// <summary>
    /// ダメージ処理
    /// </summary>
    public bool Damage()
    {
        // Same pre-decrement rule as Lightning: destroyed once hits exceed _lifeNumber.
        return 0 > --_currentLife;
    }

    public void ReStartGameTime()
    {
        // The body is made dynamic again before its saved velocity is restored.
        _rb2D.bodyType = RigidbodyType2D.Dynamic;
        _rb2D.velocity = _saveVelocity;
    }

    public void StopGameTime(bool isContinue)
    {
        if (isContinue)
        {
            Delete();
        }
        else
        {
            // Saved before zeroing so the ball resumes at the same speed after the pause.
            _saveVelocity = _rb2D.velocity;
            _rb2D.velocity = Vector2.zero;
            _rb2D.bodyType = RigidbodyType2D.Kinematic;
        }
    }
}
