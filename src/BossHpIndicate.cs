/*
 * Draws a boss HP bar with two fill layers. On each hit the life layer slides to the new HP first,
 * then the damage layer follows, so the gap between them shows the damage just taken. Both layers
 * interpolate over _decreaseTime and write HP divided by _besisHp to the materials' _FillAmount
 * property.
 */
using UnityEngine;
using System;
using System.Collections;
using TALLENEX.Color;

public class BossHpIndicate:HpIndicate
{
    [SerializeField]
    private SpriteRenderer _lifeRenderer;
    [SerializeField]
    private SpriteRenderer _damageRenderer;
    [SerializeField]
    private SpriteRenderer _frameRenderer;
    private float _damageCurrentAmount;


    /// <summary>
    /// Interpolates from the value shown when the coroutine starts. For example, 1000 to 800 over
    /// 0.5 s shows 900 at 0.25 s. At rate 1 or more it snaps exactly to afterHp, which ends the !=
    /// loop, then runs the callback.
    /// </summary>
    private IEnumerator  LifeUpdateCoroutin(float afterHp, Action aciton=null)
    {
        float beforeHp = _lifeCurrentAmount;
        float currentTime=0;
        float rate = 0;
        while (_lifeCurrentAmount != afterHp)
        {
            currentTime += Time.deltaTime;
            rate = currentTime / _decreaseTime;
            if (rate >= 1.0f)
            {
                _lifeCurrentAmount = afterHp;                
                _lifeRenderer.material.SetFloat("_FillAmount",_lifeCurrentAmount/_besisHp);
            }
            else
            {
                _lifeCurrentAmount = Mathf.Lerp(beforeHp, afterHp, rate);
                _lifeRenderer.material.SetFloat("_FillAmount", _lifeCurrentAmount / _besisHp);
            }
            yield return 0;
        }
        if (aciton != null) aciton();
    }
    /// <summary>
    /// Same interpolation as the life layer, applied to the trailing damage layer.
    /// </summary>
    private IEnumerator DamageUpdateCoroutin(float afterHp, Action aciton = null)
    {
        float beforeHp = _damageCurrentAmount;
        float currentTime = 0;
        float rate = 0;
        while (_damageCurrentAmount != afterHp)
        {
            currentTime += Time.deltaTime;
            rate = currentTime / _decreaseTime;
            if (rate >= 1.0f)
            {
                _damageCurrentAmount = afterHp;
                _damageRenderer.material.SetFloat("_FillAmount", _damageCurrentAmount / _besisHp);
            }
            else
            {
                _damageCurrentAmount = Mathf.Lerp(beforeHp, afterHp, rate);
                _damageRenderer.material.SetFloat("_FillAmount", _damageCurrentAmount / _besisHp);
            }
            yield return 0;
        }
        if (aciton != null) aciton();
    }
    /// <summary>
    /// Both layers start empty and fill up to hp. The callback runs once the life layer is full.
    /// </summary>
    public override void Initialize(int hp, Action action = null)
    {
        base.Initialize(hp, action);
        _lifeCurrentAmount = 0;
        _damageCurrentAmount = 0;        
        SetColor(Color.white);
        StartCoroutine(LifeUpdateCoroutin(hp, action));
        StartCoroutine(DamageUpdateCoroutin(hp));
    }
    /// <summary>
    /// Stopping all coroutines lets a new hit interrupt the running animation. The new life
    /// animation starts from the value currently shown, and the damage layer moves only after it
    /// finishes. The result is not clamped: hp 500 and damage 120 return 380.
    /// </summary>
    public override int Damage(int hp,int damage)
    {        
        int currentHp = hp - damage;
        StopAllCoroutines();
        StartCoroutine(LifeUpdateCoroutin(currentHp,()=> 
        {
            StartCoroutine(DamageUpdateCoroutin(currentHp));
        }));
        return currentHp;
    }
    /// <summary>
    /// Tints both fill materials and the frame sprite, for example to hide the bar.
    /// </summary>
    public override void SetColor(Color color)
    {        
        _lifeRenderer.material.SetColor("_Color", color);
        _damageRenderer.material.SetColor("_Color", color);
        _frameRenderer.color = color;
    }
}
