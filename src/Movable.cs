/*
 * Steers an enemy's Rigidbody2D toward a target point. Move and KnockBack both turn the target
 * into a velocity of the given speed pointing from the object toward it. Move pushes the current
 * velocity toward that with a force, while KnockBack replaces it with a horizontal impulse. Stop
 * and ReMove pause and restore motion.
 */
using UnityEngine;

/// <summary>
/// エネミー移動制御
/// </summary>
public class Movable : MonoBehaviour
{
    [SerializeField]
    private Rigidbody2D _rd2D;
    [SerializeField, Header("移動速度に対する追従度"), Range(1.0f, 5.0f)]
    private float _moveForceMultiplier;
    [SerializeField,Header("時間停止時の速度を保存")]
    Vector2 _stopVelocity;

    public Rigidbody2D Rd2D
    {
        get { return _rd2D;}
    }

    /// <summary>
    /// 方向転換
    /// </summary>
    /// <param name="target">目標の座標</param>
    /// <param name="speed">移動速度</param>
    public void Move(Vector3 target, float speed)
    {
        // エネミーが移動する方向を計算
        Vector2 direction = GetDirection(target,speed);
        // The force grows with the gap between the desired and current velocity, so velocity
        // converges on direction times speed; a larger multiplier closes the gap faster.
        _rd2D.AddForce(_moveForceMultiplier * (direction - _rd2D.velocity));
    }

    public void KnockBack(Vector3 target, float speed)
    {
        _rd2D.velocity = Vector2.zero;
        Vector2 direction = GetDirection(target, speed);
        // Only the horizontal part is kept: from (0,0) toward (3,4) at speed 2 the direction is
        // (1.2,1.6), giving an impulse of (1.2,0).
        direction.y = 0;
        _rd2D.AddForce(direction, ForceMode2D.Impulse);
    }

    private Vector2 GetDirection(Vector3 target, float speed)
    {
        // エネミーの座標をVector2型で取得
        var myPos = (Vector2)transform.position;
        // ターゲットの座標をVector型で取得
        var targetPos = (Vector2)target;

        // エネミーが移動する方向の角度を取得
        float aim = GetAim(myPos, targetPos);

        // 上記の方向角度から単位ベクトルを生成し、それの移動速度をかけたものを返す
        var direction = new Vector2(Mathf.Cos(aim), Mathf.Sin(aim)).normalized;
        return new Vector2(direction.x * speed, direction.y * speed);
    }

    /// <summary>
    /// Vectorからラジアンを算出
    /// </summary>
    /// <param name="start">開始の座標</param>
    /// <param name="end">終了の座標</param>
    /// <returns>開始点から見た終了点の角度</returns>
    private float GetAim(Vector2 start, Vector2 end)
    {
        Vector2 d = end - start;
        // If the target sits exactly on the object, Atan2(0,0) gives 0, so the direction is +x.
        return Mathf.Atan2(d.y, d.x);
    }

    /// <summary>
    /// 移動停止
    /// </summary>
    public void Stop()
    {
        // Calling Stop twice before ReMove saves the already zeroed velocity.
        _stopVelocity = _rd2D.velocity;
        _rd2D.velocity = Vector2.zero;
        _rd2D.isKinematic = true;
    }

    public void ReMove()
    {
        _rd2D.isKinematic = false;
        _rd2D.velocity = _stopVelocity;
    }
}
