/*
 * Drives an enemy's HP bar. Damage starts a coroutine that drains the shown amount toward the new
 * HP over _decreaseTime seconds, writing the fill ratio into the life sprite's material each
 * frame. A new hit stops the running drain and starts again from the amount shown so far, and
 * SetColor tints both frame and bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class EnemyHpIndicate : HpIndicate
{
    [SerializeField]
    SpriteRenderer _lifeRenderer;
    [SerializeField]
    SpriteRenderer _frameRenderer;

    IEnumerator LifeUpdateCoroutin(float afterHp, System.Action aciton = null)
    {
        var beforeHp = _lifeCurrentAmount;

        float currentTime = 0f;
        float rate = 0f;

        // Lerp reaches afterHp when rate reaches 1; for example, draining from 50 to 30 over 0.5
        // seconds shows 40 after 0.25 seconds. If afterHp is not below the shown amount, the loop
        // is skipped.
        while (_lifeCurrentAmount > afterHp)
        {
            currentTime += Time.deltaTime;
            rate = currentTime / _decreaseTime;

            _lifeCurrentAmount = Mathf.Lerp(beforeHp, afterHp, rate);
            _lifeRenderer.material.SetFloat("_FillAmount", _lifeCurrentAmount / _besisHp);

            yield return 0;
        }
        _lifeCurrentAmount = afterHp;
        _lifeRenderer.material.SetFloat("_FillAmount", _lifeCurrentAmount / _besisHp);

        if (aciton != null) aciton();
    }

    public override void Initialize(int hp, System.Action aciton = null)
    {
        base.Initialize(hp, aciton);
        _lifeRenderer.material.SetFloat("_FillAmount", _lifeCurrentAmount);
    }

    public override int Damage(int hp, int damage)
    {
        int new_hp = hp - damage;

        StopAllCoroutines();
        // The new HP is returned at once; only the bar lags behind it.
        StartCoroutine(LifeUpdateCoroutin(new_hp));
        return new_hp;
    }

    public override void SetColor(Color color)
    {
        _frameRenderer.color = color;
        _lifeRenderer.material.SetColor("_Color", color);
    }
}
