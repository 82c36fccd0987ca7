/*
 * While playing, the circle collider's radius grows each frame, and any Arrow-tagged object
 * entering it is flipped relative to this transform. Play and Stop toggle growth and the collider
 * together.
 */
using UnityEngine;

public class StormCollider : MonoBehaviour
{
    [SerializeField]
    private CircleCollider2D _circleCollider;
    [SerializeField]
    private float _maxRadius;
    [SerializeField]
    private float _speed;

    private bool _isPlay;

    private void Update()
    {
        if (_isPlay)
        {
            // Growth uses timeScale instead of deltaTime, so it is per frame and stops at
            // timeScale 0, and past _maxRadius the radius drops to 10.
            _circleCollider.radius += _speed * Time.timeScale;
            if (_circleCollider.radius > _maxRadius)
            {
                _circleCollider.radius = 10;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Arrow")
        {
            Arrow arrow = other.GetComponent<Arrow>();
            arrow.Flip(transform);
        }
    }

    public void Play()
    {
        _isPlay = true;
        _circleCollider.enabled = true;
    }

    public void Stop()
    {
        _isPlay = false;
        _circleCollider.enabled = false;
    }
}
