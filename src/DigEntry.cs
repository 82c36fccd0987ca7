/*
 * Plays an enemy's appearance: colors are reset, a sound plays and the enemy is tweened downward,
 * after which Renewal counts a wait before switching the enemy to MOVE.
 */
using UnityEngine;
using DG.Tweening;

public class DigEntry : EnemyCommandBace
{
    /// <summary>時間</summary>
    [SerializeField]
    private float _duration;
    /// <summary>落下位置</summary>
    [SerializeField]
    private float _endValue;
    /// <summary>出現して動けなくなる時間</summary>
    [SerializeField]
    private float _waitTime;

    /// <summary>現在の時間</summary>
    private float _currentTime;
    /// <summary>終わり</summary>
    private bool _isDig;

    public override void Initialize()
    {
        _enemy.SetSpriteColor(Color.white);
        _hpIndicaet.SetColor(Color.white);
        _currentTime = 0;
        _isDig = false;
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_appear", 0);
        // The enemy's own world Y, as the tween moves it in world space.
        _enemy.gameObject.transform.DOMoveY(_enemy.gameObject.transform.position.y - _endValue, _duration).OnKill(() =>
        {
            // This runs when the tween is killed, which under DOTween's default auto-kill includes
            // finishing, and only then does Renewal start timing.
            _isDig = true;
        });
    }

    public override void Renewal()
    {
        if (_isDig)
        {
            _currentTime += Time.deltaTime;
            // Example: with _waitTime 1, MOVE is requested once a full second of deltaTime has
            // built up after the drop, and again on every later call.
            if (_currentTime > _waitTime)
            {
                _enemy.State.SetState(Enemy.EnemyState.MOVE);
            }
        }
    }

    public override void Delete()
    {
        return;
    }
}
