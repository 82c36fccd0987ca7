/*
 * Death effect that fades the enemy sprite from opaque to transparent over _duration, using
 * Color.Lerp's clamped rate. Once the sprite's alpha reads 0, it empties the HP indicator by the
 * enemy's full HP and sets the enemy to DEAD.
 */
using UnityEngine;
/// <summary>
/// 通常エネミー死亡演出
/// </summary>
public sealed class NormalDead : EnemyCommandBace
{
    /// <summary>死亡演出時間</summary>
    [SerializeField]
    private float _duration;
    /// <summary>経過時間</summary>
    private float _currentTime;

    /// <summary>
    /// 初期設定処理
    /// </summary>
    public override void Initialize()
    {
        _currentTime = 0;
    }

    public override void Renewal()
    {
            // 経過時間を進める
            _currentTime += Time.deltaTime;

            float rate = _currentTime / _duration;
            _enemy.SetSpriteColor(Color.Lerp(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), rate));
            if (_enemy.EnemyRenderer.color.a > 0) return;
            _hpIndicaet.Damage(_enemy.Status.Hp, _enemy.Status.Hp);
            _enemy.State.SetState(Enemy.EnemyState.DEAD);
    }

    public override void Delete() {
    }
}
