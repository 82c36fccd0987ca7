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
    var obj = base.GetInstance();
    // Every instance handed out is moved under this pool and reset, so a reused arrow keeps no old
    // target.
    obj.Value.SetParent(transform);
    obj.Value.Reset();    //矢印とターゲット情報のリセット

    return obj;
  }
  #endregion

}
