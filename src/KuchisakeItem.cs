/*
 * Spinning thrown item with two modes. Normally it defers movement and collisions to the base item
 * through ParentUpdate and the Relay methods. After SpreadInitialize tags it "Guard", it slides
 * from a start point to a random spot inside a rectangle over _arrivalTime seconds and handles
 * triggers itself. A guarding item is deleted by an arrow, which it also resets. Other untagged
 * colliders make it take an impulse pointing from the boss toward Miko. Nothing updates while
 * GameController reports time stop or the item is deleted.
 */
using UnityEngine;

public class KuchisakeItem : ItemBase
{
    [SerializeField]
    float _rotateSpeed = 0;
    [SerializeField]
    float _arrivalTime = 0;

    Vector3 _startPosition;
    Vector3 _endPosition;

    /// <summary>
    /// Rotation applied each frame, scaled by Time.timeScale rather than deltaTime. Initialize sets
    /// it from _rotateSpeed, and SpreadInitialize picks a random value from 1 to 10.
    /// </summary>
    float _nowRotateSpeed;

    float _spreadTime;

    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        if (SingletonMonoBehaviour<GameController>.Instance.IsTimeStop || IsDelete)
        {
            return;
        }

        //いい感じに回転させる
        transform.Rotate(0, 0, _nowRotateSpeed * Time.timeScale);

        if (gameObject.CompareTag("Guard"))
        {
            _spreadTime += Time.deltaTime;

            var rate = _spreadTime / _arrivalTime;
            // Once rate passes 1 the position is no longer written, so the item stays where the
            // last frame's lerp left it.
            if (rate > 1f)
            {
                return;
            }

            transform.position = Vector3.Lerp(_startPosition, _endPosition, rate);


        }
        else
        {
            ParentUpdate();
        }
    }

    /// <summary>
    /// 衝突判定処理
    /// </summary>
    /// <param name="other">接触したオブジェクト</param>
    private void OnCollisionEnter2D(Collision2D other)
    {
        if (IsDelete)
        {
            return;
        }

        RelayOnCollisionEnter2D(other);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (IsDelete)
        {
            return;
        }

        if (gameObject.CompareTag("Guard"))
        {
            if (other.gameObject.CompareTag("Arrow"))
            {
                var arrow = other.gameObject.GetComponent<Arrow>();
                arrow.Reset();
                DeleteItem();
                return;
            }

            // Only untagged colliders cause the push; every other tag is ignored.
            if (!other.gameObject.CompareTag("Untagged"))
            {
                return;
            }

            var diff = SingletonMonoBehaviour<Miko>.Instance.transform.position - _boss.transform.position;
            var rad = Mathf.Atan2(diff.y, diff.x);

            // Atan2 followed by cos and sin turns diff into a unit direction. For example, diff
            // (3, 4) gives (0.6, 0.8), and the impulse then has magnitude 5.
            var force = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
            _rb2D.AddForce(force * 5f, ForceMode2D.Impulse);
        }
        else
        {
            RelayOnTriggerEnter2D(other);
        }
    }

    public override void Initialize(float activetime = 0)
    {
        base.Initialize(activetime);
        _nowRotateSpeed = _rotateSpeed;
    }


    public void SpreadInitialize(Vector3 start, Vector3 center, Vector2 size, Vector2 offset)
    {
        // Calls the base version directly, so this class's override is skipped and _nowRotateSpeed
        // is set separately below.
        base.Initialize();

        StopAllCoroutines();

        _rb2D.gravityScale = 0;
        _rb2D.velocity = Vector2.zero;
        gameObject.tag = "Guard";
        //回転速度
        transform.position = start;
        _spreadTime = 0;
        _nowRotateSpeed = Random.Range(1f, 10f);

        // Color takes components in the 0 to 1 range: purple (199, 0, 255) out of 255.
        SetColor(new Color(199f / 255f, 0f, 1f, 1f));


        _startPosition = transform.position;
        // The random point lies in a box of the given size around center plus offset. For example,
        // center (0,0), zero offset and size (4,2) give x in -2..2 and y in -1..1.
        _endPosition = new Vector3(Random.Range(center.x + offset.x - size.x / 2f, center.x + offset.x + size.x / 2f), Random.Range(center.y + offset.y - size.y / 2f, center.y + offset.y + size.y / 2f), 0);

        StartCoroutine(OnActiveColliderCoroutine(_arrivalTime));
    }
}
