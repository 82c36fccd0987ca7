/*
 * Freezes every collider tagged Arrow that enters this 2D trigger by calling Stop(true) on its
 * Arrow component.
 */
using UnityEngine;

/// <summary>
/// 矢固定域のコンポーネント.
/// この領域に触れると移動している矢が固定される.
/// </summary>
public class ArrowHitField : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Arrow"))
        {
            col.GetComponent<Arrow>().Stop(true);
        }
    }
}
