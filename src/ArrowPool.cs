/*
 * Hands out pooled Arrow components, reparenting each one under this pool's transform and
 * resetting it before the caller receives it.
 */
using UnityEngine;

/// <summary>
/// 矢印の保存、生成
/// </summary>
public class ArrowPool : ComponentPool<Arrow>
{

  #region Unity Function
  /// <summary>
  /// 取得、位置リセット
  /// </summary>
  /// <returns></returns>
  public override System.Collections.Generic.KeyValuePair<GameObject, Arrow> GetInstance()
  {
    var instance = base.GetInstance();
    instance.Value.SetParent(transform);
    instance.Value.Reset();    //矢印とターゲット情報のリセット

    return instance;
  }
  #endregion

}
