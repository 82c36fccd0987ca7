/*
 * Queues damage numbers and shows them one at a time. Add appends a value and a position. Update
 * starts a single coroutine whenever the queue holds entries and none is running. That coroutine
 * drains the queue front first, initialising a pooled display for each entry with a small random
 * horizontal offset and a rising sorting order.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class DamageController : SingletonMonoBehaviour<DamageController>
{
    [SerializeField]
    private DamagePool _damagePool;
    [SerializeField]
    private float _interval;
    /// <summary>
    /// True while DamageDispCoroutine runs, so Update never starts a second copy alongside it.
    /// </summary>
    private bool _isDamage;
    protected class Displayer
    {
        public int _value;
        public Vector3 _position;
        public Displayer(int val, Vector3 pos)
        {
            _value = val;
            _position = pos;
        }
    }
    private List<Displayer> _damageList = new List<Displayer>();

    void Update()
    {
        if(_damageList.Count > 0 && !_isDamage)
        {
            StartCoroutine(DamageDispCoroutine());
        }
    }

    /// <summary>
    /// ダメージ数値表示
    /// </summary>
    IEnumerator DamageDispCoroutine()
    {
        _isDamage = true;
        int orderInLayer = 0;
        while(_damageList.Count > 0)
        {
            var damage = _damagePool.GetInstance();
            Vector3 startpos = _damageList[0]._position;
            // The float Random.Range picks x within one unit either side, so numbers queued at the
            // same spot don't fully overlap.
            startpos.x = Random.Range(startpos.x-1, startpos.x + 1);
            damage.Value.Init(startpos , _damageList[0]._value);
            // This must follow Init, since only digit sprites that Init switched on get the layer;
            // later numbers draw above earlier ones, and the count restarts at 0 on each new run.
            damage.Value.SetNumberSpriteLayer(orderInLayer);
            orderInLayer++;
            _damageList.RemoveAt(0);
            // Entries added during this wait are handled by the same loop, because the count is
            // checked again.
            yield return new WaitForSeconds(_interval);
            yield return null;
        }
        _isDamage = false;
    }

    /// <summary>
    /// ダメージ数値追加
    /// </summary>
    /// <param name="damage">表示する数値</param>
    /// <param name="position">位置指定</param>
    public void Add(int damage, Vector3 position)
    {
        Displayer displayer = new Displayer(damage, position);
        _damageList.Add(displayer);
    }
}
