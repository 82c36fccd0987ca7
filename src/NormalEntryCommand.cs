/*
 * Command form of the fade-in entry. Each Update raises the alpha of the enemy sprite, life bar
 * and frame together from 0 to 1 over _duration, and sets the enemy to MOVE once the sprite is
 * opaque.
 */
using UnityEngine;

/// <summary>
/// スプライトをだんだん表れるようにする
/// </summary>
public class NormalEntryCommand : ICommanad
{
    private SpriteRenderer _enemyRenderer;
    private SpriteRenderer _lifeRenderer;
    private SpriteRenderer _lifeFramRenderer;
    private Enemy _enemy;
    private float _duration;
    private float _currentTime;

    public NormalEntryCommand(SpriteRenderer enemySprite, SpriteRenderer lifeSprite, SpriteRenderer framSprite, Enemy enemy, float duration)
    {
        _enemyRenderer = enemySprite;
        _lifeRenderer = lifeSprite;
        _lifeFramRenderer = framSprite;
        _enemy = enemy;
        _duration = duration;
    }

    public void Entry()
    {
        // Only the timer resets; the renderers keep their colours until the first Update makes
        // them nearly transparent.
        _currentTime = 0;
    }

    public void Update()
    {
        // 経過時間を進める
        _currentTime += Time.deltaTime;

        float rate = _currentTime / _duration;
        // Color.Lerp clamps the rate, so alpha holds at 1 after _duration; with _duration 2, alpha
        // is 0.5 at 1 s.
        _lifeRenderer.material.SetColor("_Color", Color.Lerp(new Color(1,1,1,0), new Color(1, 1, 1, 1), rate));
        _lifeFramRenderer.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), rate);
        _enemyRenderer.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), rate);

        if (_enemyRenderer.color.a >= 1)
        {
            // 出現終了したら、移動状態にセットする
            _enemy.State.SetState(Enemy.EnemyState.MOVE);
        }
    }

    public void Exit()
    {
    }
}
