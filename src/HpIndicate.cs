/*
 * Base HP indicator with no display: it records the starting HP and returns HP minus damage
 * without clamping. Subclasses override these methods to animate a bar.
 */
using UnityEngine;

public class HpIndicate : MonoBehaviour
{
    protected float _lifeCurrentAmount;
    public float LifeCurrentAmount
    {
        get { return _lifeCurrentAmount; }
        protected set { _lifeCurrentAmount = value; }
    }

    protected int _besisHp;
    public int BestisHp
    {
        get { return _besisHp; }
    }

    /// <summary>
    /// Seconds a subclass bar takes to drain after each hit.
    /// </summary>
    [SerializeField]
    protected float _decreaseTime = 0.5f;

    public virtual void Initialize(int hp, System.Action action = null)
    {
        _besisHp = hp;
        _lifeCurrentAmount = hp;
    }

    public virtual int Damage(int hp, int damage)
    {
        int new_hp = hp - damage;

        return new_hp;
    }

    public virtual void SetColor(Color color)
    {
    }
}
