/*
 * Death effect with two outcomes, chosen once at Initialize from the enemy's IsExplision flag. An
 * exploding enemy plays a sound, spawns explosion and effect prefabs at its position and turns
 * DEAD on its first update. Any other enemy fades out over _duration, then its HP indicator is
 * emptied by its full HP and it turns DEAD.
 */
using UnityEngine;
/// <summary>
/// オバケちゃん演出
/// </summary>
public sealed class ExplosionDead : EnemyCommandBace
{
    /// <summary>死亡演出時間</summary>
    [SerializeField]
    private float _duration;
    /// <summary>経過時間</summary>
    private float _currentTime;
    private bool _isExplision;

    /// <summary>
    /// 初期設定処理
    /// </summary>
    public override void Initialize()
    {
        _currentTime = 0;
        // The flag is read only here, so changing it during the effect doesn't switch branches.
        _isExplision = _enemy.IsExplision;
    }

    public override void Renewal()
    {
        if (_isExplision)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_enemy_balloon", 0f);
            GameObject explosion = Resources.Load<GameObject>("Prefabs/Explosion");
            GameObject effect = Resources.Load<GameObject>("Prefabs/ExplosionEffect");

            Object.Instantiate(explosion, _enemy.transform.position, Quaternion.identity);
            Object.Instantiate(effect, _enemy.transform.position, Quaternion.identity);

            _enemy.State.SetState(Enemy.EnemyState.DEAD);
        }
        else
        {
            // 経過時間を進める
            _currentTime += Time.deltaTime;
            // Color.Lerp clamps the rate to 0..1; with _duration 0.5, alpha is 0.5 after 0.25 s
            // and 0 from 0.5 s on.
            float rate = _currentTime / _duration;
            _enemy.SetSpriteColor(Color.Lerp(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), rate));
            if (_enemy.EnemyRenderer.color.a > 0) return;
            _hpIndicaet.Damage(_enemy.Status.Hp, _enemy.Status.Hp);
            _enemy.State.SetState(Enemy.EnemyState.DEAD);
        }
    }

    public override void Delete() {
    }
}
