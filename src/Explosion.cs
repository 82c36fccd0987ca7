/*
 * Grows its trigger circle at _speed units per second while time runs and destroys itself once the
 * radius reaches _range. Enemy reads _damage and _velocity when the circle touches it.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    [SerializeField]
    CircleCollider2D _collider2d;
    public float _speed;
    public float _range;
    public float _damage;
    public float _velocity;

    void Update()
    {
        if (SingletonMonoBehaviour<GameController>.Instance.IsTimeStop) return;
        if (_collider2d.radius < _range)
        {
            _collider2d.radius += _speed * Time.deltaTime;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
}
