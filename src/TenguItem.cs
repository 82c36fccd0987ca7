/*
 * Initialize finds the boss's LeafCutter and sets gravity to 5. Update runs the base item update
 * unless time is stopped or the item is deleted. A hit on a Barrier, or an Explosion or Patron
 * trigger, halts all LeafCutter coroutines and makes the leaf spin every frame.
 */
using UnityEngine;

public class TenguItem : ItemBase
{
    private LeafCutter _leafCutter = null;
    //爆発するかどうか
    private bool _isExplosion;

    private void Update()
    {
        if (SingletonMonoBehaviour<GameController>.Instance.IsTimeStop || IsDelete) { return; }
        ParentUpdate();
        if (_isExplosion)
        {
            LeafScatter();
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (IsDelete) { return; }
        if (other.gameObject.CompareTag("Barrier"))
        {
            // StopLeafCutter ends the flight coroutine of every leaf on that LeafCutter, not just
            // this one.
            _leafCutter.StopLeafCutter();
            _isExplosion = true;
        }
        RelayOnCollisionEnter2D(other);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (IsDelete) { return; }
        //爆発したら爆発する
        if (other.tag == "Explosion" || other.tag == "Patron")
        {
            _leafCutter.StopLeafCutter();
            _isExplosion = true;
        }
        RelayOnTriggerEnter2D(other);
    }

    public override void Initialize(float activetime = 0)
    {
        base.Initialize(activetime);
        _leafCutter = _boss.GetComponent<LeafCutter>();
        _isExplosion = false;
        _rb2D.gravityScale = 5;
    }

    public void LeafScatter()
    {
        _itemSprite.transform.Rotate(Random.Range(10f, 20f), Random.Range(0f, 10f), Random.Range(5f, 15f));
    }

    public void ResetRotate()
    {
        _itemSprite.transform.rotation = Quaternion.identity;
    }
}
