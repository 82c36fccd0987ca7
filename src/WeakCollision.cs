/*
 * Weak-spot hit area for a boss. Boss items, arrows and the tiger shikigami attack each deal
 * weak-point damage and spawn the damage effect, and nothing happens while the boss is DEAD or
 * CONTINUE. Arrows are stuck to the collider and listed so DeleteArrow can reset them later.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeakCollision : MonoBehaviour
{
    private const string DAMAGE_PARTICLE_PATH = "Prefabs/Eff_Boss_Damage";

    [SerializeField]
    private Collider2D _collider;
    [SerializeField]
    private Boss _boss;
    [SerializeField]
    private int _ItemDamage;

    private GameObject _psDamagePrefab;
    private List<Arrow> _arrowList = new List<Arrow>();

    void Start()
    {
        _psDamagePrefab = Resources.Load<GameObject>(DAMAGE_PARTICLE_PATH);
    }

    void OnDestroy()
    {
        _psDamagePrefab = null;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        //死んでる時は処理しない
        if (_boss.CurrentState == Boss.State.DEAD ||
            _boss.CurrentState == Boss.State.CONTINUE) { return; }

        //リーフカッターにあたったときの判定
        if (other.gameObject.CompareTag("BossItem"))
        {
            ItemBase behaviour = other.GetComponent<ItemBase>();
            // Any BossItem entering here is deleted and deals the fixed _ItemDamage as a weak hit.
            behaviour.DeleteItem();
            _boss.TakeDamage(_ItemDamage, true);
            Instantiate(_psDamagePrefab, other.bounds.ClosestPoint(transform.position), Quaternion.identity);
            return;
        }

        //当たった矢のダメージを与える
        if (other.gameObject.CompareTag("Arrow"))
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_enemy_hit", 0);
            Arrow arrow = other.GetComponent<Arrow>();
            // Arrows whose IsFlip is set pass through without damage, though the hit sound has
            // already played.
            if (arrow.IsFlip) { return; }
            //矢を動かない状態にする
            arrow.Stop(false);
            //親オブジェクトを弱点コライダーにする
            other.transform.SetParent(_collider.transform);
            //矢リストに代入しておく
            _arrowList.Add(arrow);
            //ダメージエフェクト生成
            Instantiate(_psDamagePrefab, other.bounds.ClosestPoint(transform.position), Quaternion.identity);
            //ボスにダメージ処理
            _boss.TakeDamage(arrow.attack, true);
        }
        //和音シキガミのダメージ
        else if (other.gameObject.CompareTag("ShikigamiTigerAttack"))
        {
            // Damage is basicAttack times EffectRate, truncated by the int cast. Example: 25 × 1.5
            // gives 37.
            _boss.TakeDamage((int)(SingletonMonoBehaviour<Miko>.Instance.basicAttack * SingletonMonoBehaviour<Shikigami>.Instance.ShikigamiInfo.EffectRate), true);
            //ダメージエフェクト生成
            Instantiate(_psDamagePrefab, other.bounds.ClosestPoint(transform.position), Quaternion.identity);
        }
    }

    public void DeleteArrow()
    {
        foreach (Arrow arrow in _arrowList)
        {
            // Destroyed arrows compare equal to null in Unity and are skipped.
            if (arrow != null)
            {
                arrow.Reset();
            }
        }
    }
}
