/*
 * A modal window for entering the user's name. Opening it resets the field, scales the panel up
 * and binds the decision button to the caller's success and failure callbacks. Deciding stores the
 * name on the user data and calls the save API. Either way the panel scales down and hides before
 * the matching callback runs.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

/// <summary>
/// ストーリーに現れるユーザ名描写するもの用スクリプト
/// キャラクター名とかになる予定
/// </summary>

public class StoryUserNameInput : MonoBehaviour
{
  [SerializeField]
  private Button btnDecision;

  [SerializeField]
  private InputField ifUserName;

  [SerializeField]
  private Transform trModalObject;

  /// <summary>
  /// Blocks repeated decision presses until the window is opened again.
  /// </summary>
  private bool isPush;

  private const string USER_DEFAULT_NAME = "ゆかり";

  /// <summary>
  /// 開く
  /// </summary>
  public void OpenUserNameInputWindow(Action scb, Action fcb)
  {
    isPush = false;

    this.trModalObject.localScale = new Vector3(0.0f, 0.0f, 1.0f);

    this.trModalObject.DOScale(Vector3.one, 0.2f);
    this.ifUserName.text = string.Empty;

    gameObject.SetActive(true);
    // The button is rebound on every open, so only the latest callbacks fire.
    btnDecision.SetAction(() => { OnDecisionButtonDown(scb, fcb); });
  }


  /// <summary>
  /// 決定ボタン
  /// </summary>
  public void OnDecisionButtonDown(Action scb, Action fcb)
  {
    if(isPush)
    {
      return;
    }

    isPush = true;
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_decision_button");
    // An empty field falls back to USER_DEFAULT_NAME.
    SingletonMonoBehaviour<GameManager>.Instance.UserData.name = (ifUserName.text == string.Empty ? USER_DEFAULT_NAME : ifUserName.text);

    Api.CallCustomSaveApi(() =>
    {
      CloseUserNameInputWindow(() => 
      {scb();});


      // In the menu scene, the displayed name is refreshed after a successful save.
      if (SceneManager.GetActiveScene().name == "scene_Menu")
      {
        SingletonMonoBehaviour<MenuController>.Instance.DisplayUserName();
      }
    } ,(string errorText) =>
    {
      CloseUserNameInputWindow(() => 
      { fcb();});
    });
  }

  /// <summary>
  /// 閉じる
  /// </summary>
  /// <param name="callback"></param>
  void CloseUserNameInputWindow(Action callback)
  {
    this.trModalObject.DOScale(new Vector3(0.0f, 0.0f, 1.0f), 0.2f).OnComplete(() =>
    {
      gameObject.SetActive(false);
      callback();
    });
  }
}
