/*
 * Entry effect that fades the HP indicator and enemy sprite in from transparent to opaque over
 * _duration. It sets the enemy to MOVE once the sprite's alpha reaches 1.
 */
using UnityEngine;
/// <summary>
///	通常エネミー開始演出
/// </summary>
public class NormalEntry : EnemyCommandBace
{
    /// <summary>開始演出時間</summary>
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
            _hpIndicaet.SetColor(Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), rate));
            _enemy.SetSpriteColor(Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), rate));

            if (_enemy.EnemyRenderer.color.a >= 1)
            {
                // 出現終了したら、移動状態にセットする
                _enemy.State.SetState(Enemy.EnemyState.MOVE);
            }

            // This runs on every update, so the enemy already moves toward its target while fading
            // in.
            _enemy.movable.Move(_enemy.Target.position, _enemy.Status.Speed);
    }

    public override void Delete()
    {
    }
}
