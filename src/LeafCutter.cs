/*
 * Fires pooled leaves. Shoot kicks a leaf upward at an angle under gravity, lets it flutter for
 * _waitSecond, then flings it at the target, while SkillShoot sends one straight at the target.
 * StopLeaf and RestartLeaf freeze and resume the flutter countdown, and StopLeafCutter ends every
 * running leaf coroutine.
 */
using UnityEngine;
using System.Collections;

public class LeafCutter : MonoBehaviour
{
    ///アイテムのプール
    [SerializeField]
    private ItemPool _itemPool;
    [SerializeField]
    private float _leafSpeed;
    [SerializeField]
    private float _waitSecond;
    private bool _isStop;
    /// <summary>
    /// 発射するメソッド
    /// </summary>
    /// <param name="leaf">アイテム</param>
    /// <param name="target">目標座標</param>
    IEnumerator LeafCutterCoroutine(TenguItem leaf, Vector3 target, float speed, float angle, float shiftval)
    {
        float currentTime = 0;
        // Example: angle 0 kicks straight up and angle 90 kicks left, since Euler rotates
        // Vector2.up counterclockwise.
        Vector2 forceVec = Quaternion.Euler(0f, 0f, angle) * Vector2.up;
        leaf.Rd2D.AddForce(forceVec * speed, ForceMode2D.Impulse);
        // The rise lasts while the leaf still moves upward (gravity 5 from TenguItem.Initialize
        // ends it), and this phase ignores _isStop apart from the spin.
        while (leaf.Rd2D.velocity.y > 0)
        {
            if (!_isStop)
            {
                leaf.LeafScatter();
            }
            
            yield return 0;
        }
        // With gravity off, the leaf keeps only the velocity it had at the peak while it flutters.
        leaf.Rd2D.gravityScale = 0;
        while (currentTime < _waitSecond)
        {
            if (!_isStop)
            {
                currentTime += Time.deltaTime;
                leaf.LeafScatter();
            }
            yield return 0;
        }
        leaf.ResetRotate();
        leaf.LookAt(target);
        leaf.Rd2D.velocity = Vector2.zero;
        leaf.Rd2D.gravityScale = 0;
        // shiftval moves the aim point along x only. Example: target (4,0), leaf at (0,4) and
        // shiftval 0 give -45 degrees.
        float rad = Mathf.Atan2(target.y - leaf.transform.position.y, (target.x + shiftval) - leaf.transform.position.x);
        forceVec = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
        // Velocity was zeroed first, so this impulse alone sets the direction, and its size uses
        // _leafSpeed rather than the launch speed.
        leaf.Rd2D.AddForce(forceVec * _leafSpeed, ForceMode2D.Impulse);
    }

    /// <summary>
    /// 発射するメソッドを呼ぶ処理
    /// </summary>
    /// <param name="target">ターゲットの位置</param>
    /// <param name="own">キャラクターの位置</param>
    public GameObject Shoot(Vector3 target, Vector3 own, float speed, float angle, float shiftval = 0)
    {
        //オブジェクトを取得して、親オブジェクトを設定して、発射する
        var item = _itemPool.GetInstance();
        item.Key.transform.position = own;
        if (item.Value is TenguItem)
        {
            var leaf = item.Value as TenguItem;
            leaf.Initialize();
            StartCoroutine(LeafCutterCoroutine(leaf, target, speed, angle, shiftval));
            return item.Key;
        }
        else
        {
            // A pool entry that is not a TenguItem is discarded with DeleteItem, and the caller
            // gets null.
            item.Value.DeleteItem();
            return null;
        }
    }

    /// <summary>
    /// スキルで発射するメソッドを呼ぶ処理
    /// </summary>
    /// <param name="target">ターゲットの位置</param>
    /// <param name="own">キャラクターの位置</param>
    public GameObject SkillShoot(Vector3 target, Vector3 own, float speed)
    {
        //オブジェクトを取得して、親オブジェクトを設定して、発射する
        var item = _itemPool.GetInstance();
        // No TenguItem cast is needed here, and 0.1 is passed as the active time.
        item.Value.Initialize(0.1f);
        item.Key.transform.position = own;
        item.Value.LookAt(target);
        item.Value.Rd2D.velocity = Vector2.zero;
        item.Value.Rd2D.gravityScale = 0;
        float rad = Mathf.Atan2(target.y - item.Key.transform.position.y, target.x - item.Key.transform.position.x);
        Vector2 forceVec = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
        item.Value.Rd2D.AddForce(forceVec * _leafSpeed, ForceMode2D.Impulse);
        return item.Key;
    }

    public void StopLeafCutter()
    {
        StopAllCoroutines();
    }

    public void StopLeaf()
    {
        _isStop = true;
    }

    public void RestartLeaf()
    {
        _isStop = false;
    }
}
