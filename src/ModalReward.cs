/*
 * Shows a reward popup. SetMessage fills the text and opens the modal through InitModal, which
 * scales the panel up from zero and, once the background has faded in, plays a voice and both
 * particle systems. DestroyModal acts only once. By default it first calls the reward receive API
 * and closes in that call's callback, while after SetIsNotReward it closes at once. CloseModal
 * shrinks and fades the panel, then runs the optional callback and destroys the object.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ModalReward : ModalBase
{
    //---FIELD-----------------------------------------
    [SerializeField] private Canvas particleCanvas = null;  //パーティクル
    [SerializeField] private Canvas mainCanvas = null;      //メイン
    [SerializeField] private Text txtModalTitle = null;     // モーダルのタイトル
    [SerializeField] private Text txtMessageTitle = null;   // モーダル内のタイトル
    [SerializeField] private Text message = null;           // メッセージ
    [SerializeField] private string[] messageString = null;
    [SerializeField] private ParticleSystem left = null;
    [SerializeField] private ParticleSystem right = null;

    private Action callback = null;
    private bool isPush = false;
    private bool isReward = true;

    //---METHOD----------------------------------------
    /// <summary>
    /// モーダルの文章登録
    /// </summary>
    /// <param name="str"></param>
    public void SetMessage(string str, bool isMessageTitle = true)
    {
        // Without the inner title, the message is top-aligned instead of centred.
        txtMessageTitle.gameObject.SetActive(isMessageTitle);
        message.alignment = isMessageTitle ? TextAnchor.MiddleCenter : TextAnchor.UpperCenter;
        message.text = str;
        InitModal();
    }

    public override void InitModal()
    {
        // 標準解像度なら0．それ以外なら1を設定
        canvasScaler.matchWidthOrHeight = (GameManager.Instance.ResolutionType == ResolutionType.STANDERD) ? 0 : 1;

        // 無理やり表示
        gameObject.SetActive(true);
        // モーダルが開く時の演出
        panel.transform.localScale = new Vector3(0, 0, 1);
        Sequence seq = DOTween.Sequence();

        //小さい状態から拡大表示
        seq.Append(panel.transform.DOScale(new Vector3(1, 1, 1), durationTime).SetEase(Ease.Linear));

        seq.Join(bg.DOColor(new Color(0, 0, 0, 0.5f), durationTime).OnComplete(() =>
        {
            AudioManager.Instance.PlayVoice("game-healer-win1");
            left.Play();
            right.Play();
        }));
    }

    /// <summary>
    /// モーダル消すときの処理
    /// </summary>
    public override void DestroyModal()
    {
        /* 通信前連打防止 */
        if (isPush)
        {
            return;
        }
        // Never cleared, so any later call is ignored.
        isPush = true;

        if (isReward)
        {
            Api.CallRewardReceiveApi(() =>
            {
                CloseModal();
            });
        }
        else
        {
            CloseModal();
        }
    }

    /// <summary>
    /// 完了後呼ばれるコールバックの登録
    /// </summary>
    /// <param name="callback"></param>
    public void SetCallback(Action callback)
    {
        this.callback = callback;
    }
    
    /// <summary>
    /// モーダルで表示に使うカメラをセットする
    /// </summary>
    /// <param name="mainCamera"></param>
    public void SetCamera(Camera mainCamera)
    {
        // The inherited canvas and the two extra canvases all render with the same camera.
        canvas.worldCamera = mainCamera;
        particleCanvas.worldCamera = mainCamera;
        mainCanvas.worldCamera = mainCamera;
    }

    /// <summary>
    /// モーダルのタイトルをセットする
    /// </summary>
    /// <param name="title"></param>
    public void SetModalTitle(string title)
    {
        txtModalTitle.text = title;
        // The width is the character count times the font size. For example, 5 characters at size
        // 40 give 200, and the height is kept.
        txtModalTitle.rectTransform.sizeDelta = new Vector2(title.Length * txtModalTitle.fontSize, txtModalTitle.rectTransform.sizeDelta.y);
    }

    /// <summary>
    /// 報酬を受け取っているか
    /// </summary>
    public void SetIsNotReward()
    {
        isReward = false;
    }

    /// <summary>
    /// 触ったらモーダル閉じる
    /// </summary>
    private void CloseModal()
    {
        AudioManager.Instance.PlaySE("SE_cancel_button");

        Sequence seq = DOTween.Sequence();
        seq.Append(panel.transform.DOScale(new Vector3(0, 0, 1), 0.2f));

        seq.Join(bg.DOColor(new Color(0, 0, 0, 0), 0.2f).OnComplete(() =>
        {
            // The callback runs before the object is destroyed.
            if (callback!= null)
            {
                callback();
            }
            Destroy(gameObject);
        }));
    }
}
