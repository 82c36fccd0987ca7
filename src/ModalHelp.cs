/*
 * Switches the help modal between a question list and an answer page by fading two CanvasGroups in
 * sequence. Requests pass through ButtonExecuteEvent, and isPush rejects new transitions until the
 * current one finishes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ModalHelp : ModalBase
{
    [SerializeField]
    Text title = default;
    [SerializeField]
    Text answerText = default;
    [SerializeField]
    CanvasGroup helpPage = default;
    [SerializeField]
    CanvasGroup answerPage = default;
    [SerializeField]
    HelpButton[] button = default;
    [SerializeField]
    Scrollbar scroll = default;
    bool isPush;

    void Start()
    {
        // A scrollbar value of 1 puts the list at the top each time the modal is initialized.
        SetInitCB(() => { scroll.value = 1; });
    }
    /// <summary>
    /// ページ推移処理
    /// </summary>
    /// <param name="id"> ボタンの識別ID </param>
    public void ChangeAnswerPage(int id)
    {
        SingletonMonoBehaviour<ButtonExecuteEvent>.Instance.SetRequestEvent(() =>
        {
            if (isPush)
                return;
            isPush = true;
            // The id indexes the button array, so it must be a valid index.
            title.text = button[id].GetButtonName();
            answerText.text = button[id].GetAnswerString();
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_ui_tap");

            Sequence seq = DOTween.Sequence();
            // Order: fade out the list, turn on the answer page, fade it in, then turn off the
            // list and clear isPush. Each fade takes 0.3 seconds.
            seq.Append(helpPage.DOFade(0f, 0.3f).OnStepComplete(() =>
            {
                answerPage.gameObject.SetActive(true);
            }));
            seq.Append(answerPage.DOFade(1f, 0.3f).OnStepComplete(() =>
            {
                helpPage.gameObject.SetActive(false);
                isPush = false;
            }));
        });
    }

    /// <summary>
    /// 前のページに戻る処理
    /// </summary>
    public void BackPage()
    {
        SingletonMonoBehaviour<ButtonExecuteEvent>.Instance.SetRequestEvent(() =>
        {
            if (isPush)
                return;
            isPush = true;
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_cancel_button");

            Sequence seq = DOTween.Sequence();
            // This reverses the same order: the answer page fades out before the list fades back
            // in.
            seq.Append(answerPage.DOFade(0f, 0.3f).OnStepComplete(() =>
            {
                helpPage.gameObject.SetActive(true);
            }));
            seq.Append(helpPage.DOFade(1f, 0.3f).OnStepComplete(() =>
            {
                answerPage.gameObject.SetActive(false);
                isPush = false;
            }));
        });
    }
}
