/*
 * Entry disables the enemy's collider, then either spawns the Resources explosion prefab at the
 * enemy's position or fades the enemy, life and frame sprites to transparent white over _duration
 * with a DOTween sequence. Update and Exit do nothing.
 */
using UnityEngine;
using DG.Tweening;

public class ExplosionDeadCommand : ICommanad
{
    private Transform _transfrom;
    private SpriteRenderer _enemyRenderer;
    private SpriteRenderer _lifeRenderer;
    private SpriteRenderer _lifeFramRenderer;
    private CircleCollider2D _collider2D;
    private float _duration;
    private bool _isExplosion;
    public ExplosionDeadCommand(Transform transform, SpriteRenderer enemy, SpriteRenderer life, SpriteRenderer fram, CircleCollider2D circle, float duration, bool isExplosion)
    {
        _transfrom = transform;
        _enemyRenderer = enemy;
        _lifeRenderer = life;
        _lifeFramRenderer = fram;
        _collider2D = circle;
        _duration = duration;
        _isExplosion = isExplosion;
    }

    public void Entry()
    {
        // The collider is turned off first so the dying enemy stops producing collision callbacks
        // while either effect plays.
        _collider2D.enabled = false;
        if (_isExplosion)
        {
            GameObject explosion = Resources.Load<GameObject>("Prefabs/Explosion");
            Object.Instantiate(explosion, _transfrom.position, Quaternion.identity);
        }
        else
        {
            Sequence sequence = DOTween.Sequence();
            // Join makes the three fades run at the same time instead of one after another, and
            // fading to white also replaces any earlier tint.
            sequence
                    .Append(_enemyRenderer.DOColor(new Color(1, 1, 1, 0), _duration))
                    .Join(_lifeRenderer.DOColor(new Color(1, 1, 1, 0), _duration))
                    .Join(_lifeFramRenderer.DOColor(new Color(1, 1, 1, 0), _duration))
                    .OnComplete(() =>
                    {
                        return;
                    });
        }
    }

    public void Update()
    {
        return;
    }

    public void Exit()
    { }
}
