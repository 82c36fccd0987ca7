/*
 * This is the base for enemy behaviours, whose subclasses implement Initialize, Renewal and Delete
 * against the serialized enemy and HP indicator.
 */
using UnityEngine;

public abstract class EnemyCommandBace : MonoBehaviour
{
    /// <summary>親のシンボルエネミー</summary>
    [SerializeField]
    protected Enemy _enemy;
    /// <summary>皿</summary>
    [SerializeField]
    protected EnemyHpIndicate _hpIndicaet;

    public abstract void Initialize();
    public abstract void Renewal();
    public abstract void Delete();
}
