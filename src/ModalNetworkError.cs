/*
 * Shows a network error modal with a server message and status code, and returns to the title
 * scene when OK is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalNetworkError : ModalBase
{
    // server側から出るメッセージを表示する欄
    [SerializeField]
    Text txtMessage = default;
    // server側から出るステータスコードを表示する欄
    [SerializeField]
    Text txtErrorCode = default;

    // 基本的に表示されないが無いとなってしまうので
    private const string DEFAULT_ERROR_MESSAGE = "通信エラーが発生しました。\nタイトルに戻ります。";

    #region （表示用　インターフェース）

    /// <summary>
    /// This is a parameterized overload, not an override. It calls the base initialization first,
    /// then fills the texts, using "500" and the default message when the caller passes none.
    /// </summary>
    public void InitModal(string errorCode = "500", string message = DEFAULT_ERROR_MESSAGE)
    {
        base.InitModal();
        SetErrorMessage(message);
        SetErrorCode(errorCode);
    }

    #endregion

    public void OnPushOkButtonDown()
    {
        SingletonMonoBehaviour<GameManager>.Instance.LoadScene(SceneName.TITLE);
    }

    /// <summary>
    /// エラーメッセージセット
    /// </summary>
    /// <param name="message">APIの戻り値の内のメッセージをセット</param>
    public void SetErrorMessage(string message)
    {
        txtMessage.text = message;
    }

    /// <summary>
    /// エラーコードセット
    /// </summary>
    /// <param name="errorCode">APIの戻り値の内のステータスコードをセット</param>
    public void SetErrorCode(string errorCode)
    {
        // The code is always shown after the fixed label prefix.
        txtErrorCode.text = ("エラーコード:" + errorCode);
    }
}
