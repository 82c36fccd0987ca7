/*
 * Entry effect that makes the enemy sprite and HP indicator fully white at once. It then counts
 * time on each update and sets the enemy to MOVE once more than _waitTime has passed.
 */
using UnityEngine;

/// <summary>
/// スプライトパッと出現して指定時間経過後動く
/// </summary>
public class FlashEntry : EnemyCommandBace
{
    /// <summary>待機時間</summary>
    [SerializeField]
    private float _waitTime;
    /// <summary>経過時間</summary>
    private float _currentTime;

    /// <summary>
    /// 初期設定処理
    /// </summary>
    public override void Initialize()
    {
        _enemy.SetSpriteColor(Color.white);
        _hpIndicaet.SetColor(Color.white);
        _currentTime = 0;
    }

    /// <summary>
    /// 更新
    /// </summary>
    public override void Renewal()
    {
        // 経過時間を進める
        _currentTime += Time.deltaTime;
        if (_currentTime > _waitTime)
        {
            // 出現終了したら、移動状態にセットする
            _enemy.State.SetState(Enemy.EnemyState.MOVE);
        }
    }

    public override void Delete() {
    }
}
