/*
 * Command form of the instant entry. The constructor stores the enemy, the life bar and frame
 * renderers, and a wait time. Entry makes all three renderers opaque and resets the timer. Update
 * sets the enemy to MOVE once the elapsed time exceeds the wait.
 */
using UnityEngine;

/// <summary>
/// パッと表れて指定時間経過したら動く
/// </summary>
public class FlashEntryCommand : ICommanad
{
    private SpriteRenderer _enemyRenderer;
    private SpriteRenderer _lifeRenderer;
    private SpriteRenderer _lifeFramRenderer;
    private Enemy _enemy;
    private float _waitTime;
    private float _currentTime;

    public FlashEntryCommand(SpriteRenderer enemySprite, SpriteRenderer lifeSprite, SpriteRenderer framSprite, Enemy enemy, float time)
    {
        _enemyRenderer = enemySprite;
        _lifeRenderer = lifeSprite;
        _lifeFramRenderer = framSprite;
        _enemy = enemy;
        _waitTime = time;
    }

    public void Entry()
    {
        _enemyRenderer.color = new Color(1, 1, 1, 1);
        _lifeFramRenderer.color = new Color(1, 1, 1, 1);
        // The life bar is tinted through its material's _Color property.
        _lifeRenderer.material.SetColor("_Color", new Color(1, 1, 1, 1));
        _currentTime = 0;
    }

    public void Update()
    {
        // 経過時間を進める
        _currentTime += Time.deltaTime;
        if (_currentTime > _waitTime)
        {
            // 出現終了したら、移動状態にセットする
            _enemy.State.SetState(Enemy.EnemyState.MOVE);
        }
    }

    public void Exit()
    {
    }
}
