/*
 * Defines a boss hit zone whose reaction depends on its collider's tag. When the tag is not
 * _normalTag, boss items and arrows deal damage and arrows stick to the zone. Otherwise an arrow
 * deals 1% of its attack and is flipped back. Every instance registers in a shared static list.
 * That lets the static SetActive and DeleteArrow retag or reset arrows on all live zones at once;
 * FirstBoy calls them on flinch and death.
 */
using TALLENEX.Color;
using System.Collections.Generic;
using UnityEngine;

public class FlinchCollision : MonoBehaviour
{
    /// <summary>
    /// An attack of 50 deals 60 in FLINCH or CHARGE. At the normal rate it gives 0.5, which
    /// truncates to 0, so arrows under 100 attack deal no damage there.
    /// </summary>
    public const float FLINCHNUMBER = 1.2f;
    public const float NORMALNUMBER = 0.01f;
    public const string HIT_PARTCILE_PATH = "Prefabs/Eff_Boss_Hit";
    private const string DAMAGE_PARTICLE_PATH = "Prefabs/Eff_Boss_Damage";
    [SerializeField]
    private Collider2D _collider;
    [SerializeField]
    private Boss _boss;
    /// <summary>
    /// Fixed damage dealt when a boss item hits this zone while it is not normal-tagged.
    /// </summary>
    [SerializeField]
    private int _ItemDamage;
    [SerializeField]
    private string _flinchTag;
    [SerializeField]
    private string _normalTag;
    /// <summary>
    /// Only zones with this flag set take the flinch tag in OnActive, while OffActive resets every
    /// zone.
    /// </summary>
    [SerializeField]
    private bool _isFlinch;

    private GameObject _psHitPrefab;
    private GameObject _psDamagePrefab;
    private List<Arrow> _arrowList = new List<Arrow>();
    /// <summary>
    /// Shared by every instance in the scene, added in Awake and removed in OnDestroy.
    /// </summary>
    private static List<FlinchCollision> _targets=new List<FlinchCollision>();


    private void Awake()
    {
        _targets.Add(this);
    }
    private void Start()
    {
        _psHitPrefab = Resources.Load<GameObject>(HIT_PARTCILE_PATH);
        _psDamagePrefab = Resources.Load<GameObject>(DAMAGE_PARTICLE_PATH);
    }
    private void OnDestroy()
    {
        _psHitPrefab = null;
        _psDamagePrefab = null;
        _targets.Remove(this);
        
    }
    /// <summary>
    /// Boss items hurt only a zone that is not normal-tagged. Flipped arrows are ignored. isHit
    /// stops one arrow from scoring twice. A scoring arrow is stopped, parented to the collider so
    /// it moves with it, and recorded for DeleteArrow.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "BossItem")
        {
            if (_collider.tag != _normalTag)
            {
                var item= other.GetComponent<ItemBase>();
                Instantiate(_psHitPrefab, other.bounds.ClosestPoint(transform.position), Quaternion.identity);
                item.DeleteItem();
                _boss.TakeDamage(_ItemDamage);
            }
        }
        else if (other.tag == "Arrow")
        {
            var arrow = other.GetComponent<Arrow>();
            if (arrow.IsFlip)
            {
                return;
            }
            if (_collider.tag != _normalTag&&!arrow.isHit)
            {
                AudioManager.Instance.PlaySE("SE_enemy_hit");
                arrow.isHit = true;
                arrow.Stop(false);
                other.transform.SetParent(_collider.transform);
                _arrowList.Add(arrow);
                // Arrows that land during FLINCH or CHARGE use the higher multiplier and the
                // damage effect.
                if (_boss.CurrentState == Boss.State.FLINCH|| _boss.CurrentState == Boss.State.CHARGE)
                {
                    Instantiate(_psDamagePrefab, other.bounds.ClosestPoint(transform.position), Quaternion.identity);
                    _boss.TakeDamage((int)(arrow.attack * FLINCHNUMBER));
                }
                else
                {
                    Instantiate(_psHitPrefab, other.bounds.ClosestPoint(transform.position), Quaternion.identity);
                    _boss.TakeDamage(arrow.attack);
                }
                
            }
            else
            {
                // Reached on a normal-tagged zone or by an arrow that has already hit. It deals
                // the reduced damage and flips the arrow relative to the boss.
                _boss.TakeDamage((int)(arrow.attack * NORMALNUMBER));
                Instantiate(_psHitPrefab, other.bounds.ClosestPoint(transform.position), Quaternion.identity);
                arrow.Flip(_boss.transform);
            }
        }
    }

    #region Static Method
    /// <summary>
    /// Static, so one call affects the zones of every boss in the scene.
    /// </summary>
    public static void SetActive(bool isActive)
    {
        if (isActive)
        {
            foreach (var collision in _targets)
            {
                collision.OnActive();
            }
        }
        else
        {
            foreach (var collision in _targets)
            {
                collision.OffActive();
            }
        }
    }
    /// <summary>
    /// Resets every arrow recorded by every registered zone.
    /// </summary>
    public static void DeleteArrow ()
    {
        foreach (var collision in _targets)
        {
            collision.Delete();
        }
    }
    #endregion
    
    private void OnActive()
    {
        if (_isFlinch)
        {
            _collider.gameObject.tag = _flinchTag;
        }
    }
    private void OffActive()
    {
        _collider.gameObject.tag = _normalTag;
        
    }
    private void Delete()
    {
        foreach (var arrow in _arrowList)
        {
            // Skips arrows that Unity reports as destroyed.
            if (arrow != null)
            {
                arrow.Reset();
            }
        }
    }

}
