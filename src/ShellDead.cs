/*
 * Death effect that branches once at Initialize on the enemy's IsShell flag. An enemy without that
 * flag fades out over _duration and turns DEAD. A shell is frozen with a rotating arrow, and after
 * _shotTime it sets the enemy's IsShot. It is then launched by an impulse along the arrow and held
 * at constant speed until it passes the camera's right or top edge or _deleteTime runs out. Delete
 * removes its physics material and hides the arrow.
 */
using UnityEngine;
/// <summary>
/// 更新エネミー死亡演出
/// </summary>
public sealed class ShellDead : EnemyCommandBace
{
    /// <summary>矢印</summary>
    [SerializeField]
    private GameObject _arrow;
    [SerializeField]
    private Rigidbody2D _rb2D;
    [SerializeField]
    private PhysicsMaterial2D _material;
    /// <summary>回転速度</summary>
    [SerializeField]
    private float _rotateSpeed;
    [SerializeField]
    private float _angle;
    /// <summary>死亡演出力</summary>
    [SerializeField]
    private float _Force;
    /// <summary>死亡演出時間</summary>
    [SerializeField]
    private float _duration;
    /// <summary>再びコライダを当たるように設定する時間</summary>
    [SerializeField]
    private float _colliderReturnTime;
    /// <summary>ゲームオブジェクト削除時間</summary>
    [SerializeField]
    private float _deleteTime;
    /// <summary>弾を打てるようになるまでの時間</summary>
    [SerializeField]
    private float _shotTime;
    /// <summary>経過時間</summary>
    private float _currentTime;
    private float _currentShotTime;
    private bool _isShell;
    private bool _isShoted;

    /// <summary>
    /// 初期設定処理
    /// </summary>
    public override void Initialize()
    {
        // 待機状態のノックバックしない
        _isShell = _enemy.IsShell;
        // Clears leftover motion, so both the frozen shell and the fading enemy start still.
        _rb2D.velocity = Vector2.zero;
        _currentTime = 0;
        _currentShotTime = 0;
        _isShoted = false;
        if (_isShell)
        {
            // 待機状態は位置と回転を固定
            _rb2D.constraints = RigidbodyConstraints2D.FreezeAll;
            _arrow.SetActive(true);
            // Tagged PreShell while waiting; the launch retags it Shell.
            this.gameObject.tag = "PreShell";
        }
    }

    public override void Renewal()
    {
        // 待機状態以上
        if (_isShell)
        {
            // 倒された
            if (_enemy.IsShot)
            {
                // 発射後
                if (_isShoted)
                {                
                    // After launch, each frame rescales velocity to _Force while keeping its
                    // direction, so speed survives bounces (a zero velocity stays zero). It also
                    // compares position plus collider size with the camera's top-right corner,
                    // taken as viewport (1,1) in world space.
                    _currentTime += Time.deltaTime;
                    // 方向を保ったまま一定の速度にする
                    _rb2D.velocity = _rb2D.velocity.normalized * _Force;

                    //カメラ右上のビューポート座標→ワールド座標
                    Vector3 cameraMax = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0));

                    // 右に出たら削除
                    if (this.transform.position.x + _enemy.CharaColliderSize.x > cameraMax.x)
                    {
                        _enemy.State.SetState(Enemy.EnemyState.DEAD);
                    }
                    
                    // 上に出たら削除
                    if (this.transform.position.y + _enemy.CharaColliderSize.y > cameraMax.y)
                    {
                        _enemy.State.SetState(Enemy.EnemyState.DEAD);
                    }
                    // 指定時間経過後削除
                    if (_currentTime > _deleteTime)
                    {
                        // Any of the three checks sets DEAD, and _currentTime here counts from the
                        // launch.
                        _enemy.State.SetState(Enemy.EnemyState.DEAD);
                    }                    
                }
                else
                {
                    _rb2D.sharedMaterial = _material;
                    var angleRad = _arrow.transform.eulerAngles.z * Mathf.Deg2Rad;
                    // An arrow at 0 degrees with _Force 10 gives an impulse of (10,0); at 90
                    // degrees it points straight up.
                    Vector2 force = new Vector2(Mathf.Cos(angleRad) * _Force, Mathf.Sin(angleRad) * _Force);
                    _enemy.gameObject.tag = "Shell";
                    _rb2D.constraints = RigidbodyConstraints2D.None;
                    // 移動状態は回転しない
                    _rb2D.constraints = RigidbodyConstraints2D.FreezeRotation;
                    _rb2D.AddForce(force, ForceMode2D.Impulse);
                    _isShoted = true;
                    // The timer restarts so _deleteTime counts from the launch.
                    _currentTime = 0;
                }
            }
            else
            {
                // 経過時間を進める
                _currentTime += Time.deltaTime;
                _currentShotTime += Time.deltaTime;
                // _rotateSpeed serves as the seconds between steps; each time it is exceeded, the
                // arrow turns by _angle degrees about z and the timer restarts.
                if (_currentTime > _rotateSpeed)
                {
                    _arrow.transform.Rotate(new Vector3(0, 0, _angle));
                    _currentTime = 0;
                }
                // 倒されていない状態で指定時間経過後弾を打てるようにする
                if (_currentShotTime > _shotTime)
                {
                    // Once this is set, the next update takes the launch branch.
                    _enemy.IsShot = true;
                }
            }
        }
        else
        {
            // 経過時間を進める
            _currentTime += Time.deltaTime;

            float rate = _currentTime / _duration;
            _enemy.SetSpriteColor(Color.Lerp(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), rate));
            if (_enemy.EnemyRenderer.color.a > 0) return;
            _hpIndicaet.Damage(_enemy.Status.Hp, _enemy.Status.Hp);
            _enemy.State.SetState(Enemy.EnemyState.DEAD);
        }
    }

    public override void Delete()
    {
        // 移動状態は物理演算マテリアルなしで削除の時点でなくなっている物理演算を削除しておく
        _rb2D.sharedMaterial = null;
        // The arrow is shown again only by an Initialize that finds IsShell set.
        _arrow.SetActive(false);
    }
}
