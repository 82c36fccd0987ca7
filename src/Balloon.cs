using UnityEngine;

/// <summary>
/// Spawned on continue; removes itself when the delete notice arrives.
/// </summary>
public class Balloon : MonoBehaviour
{
    /// <summary>
    /// 削除時受信処理
    /// </summary>
    public void ReceiveDelete()
    {
        //自身を削除
        Destroy(gameObject);
    }
}
