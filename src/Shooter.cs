using UnityEngine;

/// <summary>
/// Launches a pooled item on a ballistic arc so it lands on the target when fired at a fixed
/// elevation angle.
/// </summary>
public class Shooter : MonoBehaviour
{
    [SerializeField] private ItemPool _itemPool;

    /// <summary>
    /// ターゲットに向かってオブジェクトを発射するメソッド
    /// </summary>
    /// <param name="target">対象の座標</param>
    /// <param name="own">発射制御する側の座標</param>
    /// <param name="angle">発射角度</param>
    /// <returns>発射されたオブジェクト</returns>
    public GameObject Shoot(Vector3 target, Vector3 own, float angle)
    {
        //ターゲット(Y一定)と発射物体(Y一定)の距離を計算
        //そこからターゲットに到達する速度を求める
        float v0 = ComputeVectorFromAngle(target, own, angle);

        //発射は不可能
        if (v0 <= 0)
        {
            // A non-positive squared speed means no real launch speed reaches the target at this
            // angle, so nothing is taken from the pool.
            Debug.LogError("Impossible Shoot");
            return null;
        }

        //求めた速度を三次元に戻す
        Vector2 shotvec = ConvertVectorToVector2(v0, angle, target, own);

        //物体を発射する
        var item = _itemPool.GetInstance();
        // Reset before positioning and applying force so a reused pool object starts from its
        // initial state.
        item.Value.Initialize();
        item.Key.transform.position = own;
        // Multiplying by mass turns the impulse into a pure velocity change, so shotvec is the
        // launch velocity whatever the body's mass.
        item.Value.Rd2D.AddForce(shotvec * item.Value.Rd2D.mass, ForceMode2D.Impulse);
        return item.Key;
    }

    /// <summary>
    /// ターゲットの方向に向けた発射速度を、角度から算出する
    /// </summary>
    /// <param name="target">対象の座標</param>
    /// <param name="own">発射制御する側の座標</param>
    /// <param name="angle">発射角度</param>
    /// <returns>発射した物体のスピード</returns>
    private float ComputeVectorFromAngle(Vector3 target, Vector3 own, float angle)
    {
        //引数のターゲットと自身の座標を2Dに変える
        var target2 = new Vector2(target.x, 0f);
        // Only the horizontal gap counts as distance; height difference enters separately through
        // target.y - own.y.
        var own2 = new Vector2(own.x, 0f);

        // 発射物体とターゲットの距離
        float dis = Vector2.Distance(target2, own2);
        // 仰角のラジアン
        var radian = angle * Mathf.Deg2Rad;
        // cosΘ
        var cos = Mathf.Cos(radian);
        // tanΘ
        var tan = Mathf.Tan(radian);
        // 重力加速度
        var gravity = Physics2D.gravity.y;

        //減速を無視して発射物体の速度を求める
        var v0_2 = (gravity * dis * dis) / (2 * cos * cos * (target.y - own.y - dis * tan));
        // From y = x*tanθ + g*x²/(2*v0²*cos²θ) with g negative. Example: dis 10, θ 45°, same
        // height, g -9.81 gives v0² = -981 / (2*0.5*(0-10)) = 98.1, so v0 ≈ 9.9. A target above
        // the 45° line makes the denominator positive and the result negative.
        if (v0_2 <= 0)
        {
            // Zero signals an impossible shot; Shoot treats any value <= 0 as failure.
            return 0f;
        }
        return Mathf.Sqrt(v0_2);
    }

    /// <summary>
    ///  ベクトルを2Dに変換する
    /// </summary>
    /// <param name="v0">発射物体のスピード</param>
    /// <param name="angle">角度</param>
    /// <param name="target">対象の座標</param>
    /// <param name="own">発射制御する側の座標</param>
    /// <returns>変換したベクトル</returns>
    private Vector2 ConvertVectorToVector2(float v0, float angle, Vector3 target, Vector3 own)
    {
        //ターゲットの方向ベクトル
        Vector3 targetDirV3 = (new Vector2(target.x, 0) - new Vector2(own.x, 0)).normalized;
        // from ベクトルから to ベクトルに回転するQ(to = Q * from)
        Quaternion q = Quaternion.FromToRotation(Vector3.right, targetDirV3);
        // The speed is built along +X, tilted up by the elevation, then turned to face the target.
        Vector3 shootV3 = v0 * Vector3.right;
        // If the target is to the left, the rotation from right to left turns the whole vector so
        // the arc mirrors without changing the angle.
        return q * Quaternion.AngleAxis(angle, Vector3.forward) * shootV3;
    }
}
