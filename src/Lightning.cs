/*
 * Pooled lightning hazard. Initialize detaches it from its parent, resets its life and HP gauge,
 * and moves it in two timed legs: start to middle, then middle to end. Play sounds an SE and lets
 * the bolts animate for 0.1 s by clearing ManualMode, then runs a callback. Damage counts hits.
 * Delete resets the arrows stuck to it, disables its collider, hides it and puts it back under the
 * saved parent at the local origin. StopGameTime either freezes its movement or, when continuing,
 * deletes it.
 */
using TALLENEX.Color;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DigitalRuby.LightningBolt;

public class Lightning : MonoBehaviour
{
    [SerializeField]
    Collider2D _lightningCollision = default;
    [SerializeField]
    int _lifeNumber;
    [SerializeField]
    float _arrivalMiddleTime = 0.0f;
    [SerializeField]
    float _arrivalEndTime = 0.0f;
    [SerializeField]
    EnemyHpIndicate _hpIndicate = default;

    [SerializeField]
    LightningBoltScript[] _lightningBolts = default;

    /// <summary>
    /// Arrows registered through Add. Delete resets each one that is not null and then empties the
    /// list.
    /// </summary>
    List<Arrow> _arrowList = new List<Arrow>();

    /// <summary>
    /// Parent saved in Initialize and restored in Delete, so the pooled object returns under it.
    /// </summary>
    Transform _parent;

    Vector3 _startPosition;
    Vector3 _middlePosition;
    Vector3 _endPosition;

    int _currentLife;


    float _currentTime;

    bool _isInvalidation;

    bool _isStop;

    public bool IsInvalidation { get => _isInvalidation; set => _isInvalidation = value; }

    /// <summary>
    /// 移動コルーチン
    /// </summary>
    /// <returns></returns>
    IEnumerator MoveCoroutine()
    {
        //目標地点に飛んで行く
        _currentTime = 0;
        const float delay = 0.5f;


        // The loop lasts delay + _arrivalMiddleTime, but the lerp rate divides by
        // _arrivalMiddleTime only. Lerp clamps at 1, so with an arrival time of 1 s the object
        // reaches the middle at 1 s and holds there until 1.5 s.
        while (_currentTime < delay + _arrivalMiddleTime)
        {
            // While stopped, time does not advance but the loop still yields each frame, so
            // movement resumes where it paused.
            if (!_isStop)
            {
                _currentTime += Time.deltaTime;
                transform.position = Vector3.Lerp(_startPosition, _middlePosition, _currentTime / _arrivalMiddleTime);
            }
            yield return 0;
        }
        // Snaps exactly to the middle, since the last lerp step may not land on it.
        transform.position = _middlePosition;

        _currentTime = 0;
        while (_currentTime < _arrivalEndTime)
        {
            if (!_isStop)
            {
                _currentTime += Time.deltaTime;
                transform.position = Vector3.Lerp(_middlePosition, _endPosition, _currentTime / _arrivalEndTime);
            }
            yield return 0;
        }
        transform.position = _endPosition;
    }


    public IEnumerator LightningCoroutine(System.Action action)
    {
        foreach (var item in _lightningBolts)
        {
            // With ManualMode off the bolts animate on their own; turning it back on after 0.1 s
            // ends the flash.
            item.ManualMode = false;
        }

        yield return new WaitForSeconds(0.1f);

        foreach (var item in _lightningBolts)
        {
            item.ManualMode = true;
        }

        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="start">スタート位置</param>
    /// <param name="middle">中間位置</param>
    /// <param name="end">終了位置</param>
    public void Initialize(Vector3 start, Vector3 middle, Vector3 end)
    {
        // Halts the previous run's movement and flash so a reused instance starts clean.
        StopAllCoroutines();
        Stop();

        // Must be read before the parent is cleared below, or Delete would have no parent to
        // restore.
        _parent = transform.parent;
        _startPosition = start;
        _middlePosition = middle;
        _endPosition = end;

        _lightningCollision.enabled = true;

        //変数初期化
        _currentTime = 0;
        _currentLife = _lifeNumber;
        _isInvalidation = false;

        //ライフを初期化
        _hpIndicate.Initialize(_lifeNumber);
        _hpIndicate.SetColor(Color.white);

        //親離して動かす
        transform.parent = null;

        StartCoroutine(MoveCoroutine());
    }

    /// <summary>
    /// 削除
    /// </summary>
    public void Delete()
    {
        foreach (var arrow in _arrowList)
        {
            if (arrow == null)
            {
                continue;
            }
            arrow.Reset();
        }
        _arrowList.Clear();

        _lightningCollision.enabled = false;

        // Deactivates before reparenting; Delete can be called from StopGameTime as well as
        // directly.
        gameObject.SetActive(false);
        transform.parent = _parent;
        transform.localPosition = Vector3.zero;

        // Hides the gauge by making it transparent; Initialize sets it back to white.
        _hpIndicate.SetColor(ACColor.transparent);

        Stop();

        StopAllCoroutines();
    }

    /// <summary>
    /// ダメージ処理
    /// </summary>
    /// <returns>当たった場合は、破壊するかどうか trueは削除</returns>
    public bool Damage()
    {
        _hpIndicate.Damage(_currentLife, 1);

        // Pre-decrement compares the value after the hit; with _lifeNumber 3 it returns true
        // on the fourth hit, once hits exceed the life.
        return 0 > --_currentLife;
    }

    /// <summary>
    /// エフェクトの再生
    /// </summary>
    public void Play(System.Action action = null)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_Thunder");
        // The SE plays even when the object is inactive, but then no coroutine starts and the
        // action is never called.
        if (gameObject.activeSelf)
        {
            StartCoroutine(LightningCoroutine(action));
        }
    }

    public void Stop()
    {
        StopCoroutine("LightningCoroutine");
        foreach (var item in _lightningBolts)
        {
            item.ManualMode = true;
        }
    }

    public void Add(Arrow arrow)
    {
        _arrowList.Add(arrow);
    }

    public bool IsPlay()
    {
        // Reads only the first bolt, so the array must not be empty.
        return !_lightningBolts[0].ManualMode;
    }

    /// <summary>
    /// ゲーム再開
    /// </summary>
    public void ReStartGameTime()
    {
        _isStop = false;
    }

    /// <summary>
    /// ゲーム停止
    /// </summary>
    /// <param name="isContinue">継続か</param>
    public void StopGameTime(bool isContinue)
    {
        if (isContinue)
        {
            // On continue, the lightning is deleted outright instead of being paused.
            Delete();
        }
        else
        {
            _isStop = true;
        }
    }
}
