/*
 * A name entry modal. SaveText puts the typed name into UserData and calls the custom save API. On
 * success it updates the linked Text and calls Decision; on error it shows the message and puts
 * the old name back.
 */
using TALLENEX.Prefs;
using UnityEngine;
using UnityEngine.UI;

public class ModalUserName : ModalBase
{
    [SerializeField] private Text errorMessage = null;
    [SerializeField] private InputField inputField = null;

    private string userName;
    private Text userNameText;

    private bool isPush = false;

    public void SaveText()
    {
        /* 通信前連打防止 */
        if (isPush)
        {
            return;
        }

        // Reset only by OnValueChanged, so after a failed save the field must be edited before
        // SaveText acts again.
        isPush = true;

        userName = inputField.text;

        string beforeName = GameManager.Instance.UserData.name;
        GameManager.Instance.UserData.name = userName;
        Api.CallCustomSaveApi(() =>
        {
            // An empty entry shows the previous name on the label, while UserData keeps the empty
            // string.
            if (userName == string.Empty)
            {
                userName = beforeName;
            }
            userNameText.text = userName;
            errorMessage.gameObject.SetActive(false);
            inputField.text = string.Empty;
            Decision();
        }, (string errorText) =>
        {
            AudioManager.Instance.PlaySE("SE_cancel_button");

            errorMessage.gameObject.SetActive(true);
            errorMessage.text = errorText;
            // Restores the old name in UserData after a failed save.
            GameManager.Instance.UserData.name = beforeName;
        });
    }

    public void OnValueChanged()
    {
        isPush = false;
    }

    /// <summary>
    /// Must be set before a successful save, because the success callback writes to this Text.
    /// </summary>
    public void SetTextObject(Text text)
    {
        this.userNameText = text;
    }
}
