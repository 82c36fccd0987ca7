/*
 * Entry disables the collider and resets the timer. Each Update then lerps the life material's
 * _Color, the frame sprite and the enemy sprite from opaque to transparent white by elapsed time
 * over _duration.
 */
using UnityEngine;
using DG.Tweening;

public class NormalDeadCommand : ICommanad
{
    private SpriteRenderer _enemyRenderer;
    private SpriteRenderer _lifeRenderer;
    private SpriteRenderer _lifeFramRenderer;
    private CircleCollider2D _collider2D;
    private float _duration;
    public NormalDeadCommand(Transform transfrom, SpriteRenderer enemy, SpriteRenderer life, SpriteRenderer fram, CircleCollider2D circle, float duration)
    {
        _enemyRenderer = enemy;
        _lifeRenderer = life;
        _lifeFramRenderer = fram;
        _collider2D = circle;
        _duration = duration;
    }

    private float _currentTime;
    public void Entry()
    {
        _collider2D.enabled = false;
        _currentTime = 0;
    }

    public void Update()
    {
        _currentTime += Time.deltaTime;

        // Example: _duration 0.5 after 0.25 s gives t 0.5 and alpha 0.5, and because Color.Lerp
        // clamps t, alpha stays 0 once time passes _duration.
        float t = _currentTime / _duration;
        _lifeRenderer.material.SetColor("_Color", Color.Lerp(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), t));
        _lifeFramRenderer.color = Color.Lerp(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), t);
        _enemyRenderer.color = Color.Lerp(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), t);
        if (_enemyRenderer.color.a > 0)
        {
            return;
        }
    }

    public void Exit()
    { }

}
