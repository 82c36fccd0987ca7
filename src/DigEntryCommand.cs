/*
 * Entry command that makes the enemy, its life bar and the frame fully opaque, then slides the
 * enemy vertically to a set Y with a DOTween move. Once that tween is killed, it waits a further
 * set time and then switches the enemy to MOVE.
 */
using UnityEngine;
using DG.Tweening;

public class DigEntryCommand : ICommanad
{
    private SpriteRenderer _enemyRenderer;
    private SpriteRenderer _lifeRenderer;
    private SpriteRenderer _lifeFramRenderer;
    private Enemy _enemy;
    private float _duration;
    private float _endValue;
    private float _currentTime;
    private float _waitTime;
    private bool _isDig;

    public DigEntryCommand(SpriteRenderer enemySprite, SpriteRenderer lifeSprite, SpriteRenderer framSprite, Enemy enemy, float duration, float endValue, float time)
    {
        _enemyRenderer = enemySprite;
        _lifeRenderer = lifeSprite;
        _lifeFramRenderer = framSprite;
        _enemy = enemy;
        _duration = duration;
        _endValue = endValue;
        _waitTime = time;
    }

    public void Entry()
    {
        _enemyRenderer.color = new Color(1, 1, 1, 1);
        _lifeFramRenderer.color = new Color(1, 1, 1, 1);
        // The life bar is tinted through its material's _Color property, not through the renderer
        // colour.
        _lifeRenderer.material.SetColor("_Color", new Color(1, 1, 1, 1));
        _currentTime = 0;
        _isDig = false;
        // OnKill also fires when the tween ends normally under DOTween's default autokill, so
        // _isDig turns true after _duration; Update does nothing until then.
        _enemy.gameObject.transform.DOMoveY(_endValue, _duration).OnKill(() => { _isDig = true; });
    }

    public void Update()
    {
        if (_isDig)
        {
            // 経過時間を進める
            _currentTime += Time.deltaTime;
            if (_currentTime > _waitTime)
            {
                _enemy.State.SetState(Enemy.EnemyState.MOVE);
            }
        }
    }

    public void Exit()
    {
    }
}
