/*
 * Boss-thrown item that spins its sprite each frame while time runs and forwards collisions to the
 * ItemBase relay methods until it is marked deleted.
 */
using UnityEngine;

public class HitotsumeItem : ItemBase
{

    [SerializeField]
    private float _rotateSpeed;

    private void Update()
    {
        if (GameController.Instance.IsTimeStop|| IsDelete)
        {
            return;
        }
        ParentUpdate();
        // Scaled by Time.timeScale rather than deltaTime, so the speed is per frame.
        _itemSprite.transform.Rotate(0, 0, _rotateSpeed * Time.timeScale);
    }
    void OnCollisionEnter2D(Collision2D other)
    {
        // Once deleted, the item ignores further collisions.
        if (IsDelete)
        {
            return;
        }
        RelayOnCollisionEnter2D(other);
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        if (IsDelete)
        {
            return;
        }
        RelayOnTriggerEnter2D(other);
    }
}
