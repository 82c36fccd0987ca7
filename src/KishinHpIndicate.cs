/*
 * Animates a two-layer HP gauge in which a damage image trails behind the life image. On a hit,
 * running animations are stopped and the life fill lerps to the new value first. When that
 * finishes, a callback starts the damage fill's lerp to the same value, so the damage bar visibly
 * lags. Both lerps take _decreaseTime seconds and divide by _besisHp to get the fill. Initialize
 * fills both bars from zero up to full at the same time.
 */
using TALLENEX.Color;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KishinHpIndicate : HpIndicate
{
    [SerializeField]
    Image _lifeImage = default;
    [SerializeField]
    Image _damageImage = default;
    [SerializeField]
    Image _frameImage = default;

    /// <summary>
    /// Amount the damage image currently shows, in HP units and not as a fill fraction.
    /// </summary>
    float _damageCurrentAmount;

    /// <summary>
    /// 体力ギミックの更新コルチン
    /// </summary>
    IEnumerator LifeUpdateCoroutin(float afterHp, System.Action aciton = null)
    {
        var beforeHp = _lifeCurrentAmount;
        var currentTime = 0f;
        var rate = 0f;
        // The loop stops only on exact equality. The rate >= 1 branch assigns afterHp exactly, so
        // the loop ends after about _decreaseTime seconds.
        while (_lifeCurrentAmount != afterHp)
        {
            currentTime += Time.deltaTime;
            rate = currentTime / _decreaseTime;

            if (rate >= 1f)
            {
                _lifeCurrentAmount = afterHp;
                _lifeImage.fillAmount = _lifeCurrentAmount / _besisHp;
            }
            else
            {
                _lifeCurrentAmount = Mathf.Lerp(beforeHp, afterHp, rate);
                _lifeImage.fillAmount = _lifeCurrentAmount / _besisHp;
            }
            yield return 0;
        }
        // Runs once after the life bar reaches its target. Damage uses this to chain the damage
        // bar's animation.
        if (aciton != null)
        {
            aciton();
        }
    }

    /// <summary>
    /// 体力ギミックの更新コルチン
    /// </summary>
    IEnumerator DamageUpdateCoroutin(float afterHp, System.Action aciton = null)
    {
        var beforeHp = _damageCurrentAmount;
        var currentTime = 0f;
        var rate = 0f;
        while (_damageCurrentAmount != afterHp)
        {
            currentTime += Time.deltaTime;
            rate = currentTime / _decreaseTime;

            if (rate >= 1f)
            {
                _damageCurrentAmount = afterHp;
                _damageImage.fillAmount = _damageCurrentAmount / _besisHp;
            }
            else
            {
                _damageCurrentAmount = Mathf.Lerp(beforeHp, afterHp, rate);
                _damageImage.fillAmount = _damageCurrentAmount / _besisHp;
            }
            yield return 0;
        }
        if (aciton != null)
        {
            aciton();
        }
    }

    /// <summary>
    /// ギミックの初期化
    /// </summary>
    public override void Initialize(int hp, System.Action action = null)
    {
        base.Initialize(hp, action);

        //現在の体力を全回復させる
        _lifeCurrentAmount = 0f;
        // Both amounts start at zero so the gauge visibly fills from empty up to hp.
        _damageCurrentAmount = 0f;
        SetColor(Color.white);

        // Both bars animate in parallel here, unlike in Damage. The action fires only from the
        // life bar's coroutine.
        StartCoroutine(LifeUpdateCoroutin(hp, action));
        StartCoroutine(DamageUpdateCoroutin(hp));
    }

    /// <summary>
    /// ギミックのダメージ処理
    /// </summary>
    public override int Damage(int hp, int damage)
    {
        // The result is not clamped. For example, hp 3 with damage 5 returns -2 and animates
        // toward -2.
        var currentHp = hp - damage;

        // Cancels any lerp still running, including a damage-bar lerp that was chained earlier.
        // The new lerps start from the amounts currently shown, so quick repeated hits hold the
        // damage bar at its older value until the life bar settles.
        StopAllCoroutines();

        StartCoroutine(LifeUpdateCoroutin(currentHp,
            () =>
            {
                StartCoroutine(DamageUpdateCoroutin(currentHp));
            }));
        return currentHp;
    }

    /// <summary>
    /// ギミックのカラーを設定する
    /// </summary>
    /// <param name="color"></param>
    public override void SetColor(Color color)
    {
        _lifeImage.color = color;
        _damageImage.color = color;
        _frameImage.color = color;
    }
}
