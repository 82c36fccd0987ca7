/*
 * Holds an enemy's stats loaded from master data and its link to an HP indicator. Initialize casts
 * the integer codes to the enums and, when no indicator is assigned, takes the boss life gauge
 * from the game UI. Damage passes the hit to the indicator, stores the new HP and returns the
 * fraction left of the starting HP.
 */
using UnityEngine;

public class EnemyStatus : MonoBehaviour
{
    /// <summary>敵タイプ</summary>
    public enum EnemyType
    {
        NORMAL,     // 通常
        EXPLOSION,  // 爆発
        TURTLE,     // 亀
        /// <summary>
        /// BOSS is 10 rather than 3, so arrays indexed by this enum must allow for the gap.
        /// </summary>
        BOSS = 10,  // ボス
    }

    public enum AppearanceType
    {
        NORMAL,
        FLASH,
        DIG,
    }

    public enum MoveDirection
    {
        NORMAL,
        GROUND,   //zx平面
    }

    [SerializeField]
    int _hp;
    public int Hp { get { return _hp; } }

    public int MaxHp
    {
        // Max HP is the HP last passed to the indicator's Initialize; it is not stored here.
        get { return _hpIndeicate.BestisHp; }
    }
    [SerializeField]
    float _speed;
    public float Speed { get { return _speed; } }

    [SerializeField]
    float _attackSpeed;
    public float AttackSpeed { get { return _attackSpeed; } }

    /// <summary>敵タイプ</summary>
    [SerializeField]
    EnemyType _enemytype;
    public EnemyType enemyType { get { return _enemytype; } }

    [SerializeField]
    AppearanceType _appearanceType;//登場タイプ
    public AppearanceType appearanceType { get { return _appearanceType; } }

    [SerializeField]
    MoveDirection _moveDirection;
    public MoveDirection moveDirection { get { return _moveDirection; } }

    [SerializeField]
    int _exp;
    public int Exp { get { return _exp; } }

    [SerializeField]
    HpIndicate _hpIndeicate;
    public HpIndicate HpIndeicate { get { return _hpIndeicate; } }

    public void Initialize(int hp,
        float speed,
        float attackspeed,
        int appearancetype,
        int enemytype,
        int moveDirection,
        int exp)
    {
        _hp = hp;
        _speed = speed;
        _attackSpeed = attackspeed;
        // The casts accept any int, so a code outside an enum's values is kept as an unnamed
        // value.
        _enemytype = (EnemyType)enemytype;
        _appearanceType = (AppearanceType)appearancetype;
        _moveDirection = (MoveDirection)moveDirection;
        _exp = exp;

        //ボスゲージ入れ替えを利用して、ボスゲージに自体を入れ替えている
        //入れ替えを判断するフラグ準備。
        if (_hpIndeicate == null)
        {
            _hpIndeicate = SingletonMonoBehaviour<GameController>.Instance.gameUIController.bossLife;
        }

        _hpIndeicate.Initialize(hp);
    }

    public float Damage(int damage)
    {
        _hp = _hpIndeicate.Damage(_hp, damage);
        // For example, 20 HP left of 80 returns 0.25; HP at or below zero returns 0 or less.
        return (float)_hp / _hpIndeicate.BestisHp;
    }
}
