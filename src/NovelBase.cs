/*
 * Base component for a novel window. Initialize looks up the novel record, wires the buttons and
 * shows the object; subclasses then drive text through the protected helpers and finish with
 * CloseNovelWindow. A coroutine types each message character by character. isMessageUpdate marks
 * that typing is in progress, and clearing it stops the coroutine. SetMessageTextSkip and
 * SetMessageText clear it to show the whole text at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using TALLENEX.Color;

public class NovelBase : MonoBehaviour {

    [SerializeField]
    protected Image imgCharactor;
    [SerializeField]
    protected Text txtMessage;
    [SerializeField]
    protected Image bg;
    [SerializeField]
    protected Button btnNextText;
    [SerializeField]
    protected Button btnBackText;
    [SerializeField]
    private Transform trPanel;
    [SerializeField]
    private Button btnNext;
    [SerializeField]
    private Button btnSkip;

    [Header("【設定用変数】")]
    [SerializeField]
    private int textWaitFrame = 2;

    [Header("【確認用変数】")]
    [SerializeField]
    protected int currentPage = 0;
    [SerializeField]
    private List<TALLENEX.Message.MessageData> nextMessageList; // 遷移先の文章
    [SerializeField]
    protected bool _isMessageUpdate; 
    [SerializeField]
    protected Master.NovelInfo novelInfo; // 呼び出した種類のノベル
    [SerializeField]
    protected bool isGallery; // Galleryのやつか(SetGalleryで適応)
    protected System.Action callback;
    /// <summary>
    /// Fired once when the current message is fully shown, then cleared so it cannot fire twice.
    /// </summary>
    private System.Action textCallback;

    /// <summary>
    /// Setting the flag hides btnNext while text is typing and shows it when typing ends, so
    /// assignments must go through this property rather than the field.
    /// </summary>
    protected bool isMessageUpdate {
        get {
            return _isMessageUpdate;
        }
        set {
            this._isMessageUpdate = value;
            btnNext.gameObject.SetActive(!value);
        }
    }

    #region 初期化・終了

    public virtual void Initialize(int novelId, System.Action callback = null) {
        novelInfo = SavableSingletonBase<Master.Novel>.Instance.GetNovel(novelId);
        this.callback = callback;
        btnNextText.SetAction(OnNextTextButtonDown);
        btnBackText.SetAction(OnBackTextButtonDown);
        btnNext.SetAction(OnNextTextButtonDown);
        btnSkip.SetAction(OnSkipButtonDown);

        SetTextButtonsActive(false);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// ノベル開始
    /// </summary>
    protected void OpenNovelWindow(System.Action callback) {
        ACDebug.LogYellow("novel_id : " + novelInfo.NovelID + ",  novel_title : " + novelInfo.Title);

        // The callback must be non-null and runs after the 0.8 second fade. SetGallery must be
        // called before this to get the gallery background.
        if (!isGallery) bg.sprite = null;

        bg.color = isGallery ? ACColor.transparent : new Color(0, 0, 0, 0f);
        bg.DOColor(isGallery ? Color.white : bg.color.GetHalfTransparent(), 0.8f).OnComplete(() => {
            callback.Invoke();
        });
    }

    /// <summary>
    /// ノベル終了
    /// </summary>
    protected virtual void CloseNovelWindow() {
        // Shrinks the panel, then fades the background, then runs the close callback before
        // destroying the object.
        trPanel.DOScale(Vector3.zero, 0.3f).OnComplete(() => {
            bg.DOColor(ACColor.transparent, 0.5f).OnComplete(() => {
                ACDebug.LogYellow("ノベル終了");
                if (callback != null) callback();
                Destroy(gameObject);
            });
        });
    }

    #endregion

    #region テキスト送り・更新

    protected virtual void OnNextTextButtonDown() {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_ui_tap");
    }

    protected virtual void OnBackTextButtonDown() {
    }

    protected virtual void OnSkipButtonDown() {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_ui_tap");
    }

    protected void SetNextMessageText(string message, System.Action textCallback = null) {
        this.textCallback = textCallback;

        txtMessage.text = string.Empty;

        // 遷移先の文章を取得する
        nextMessageList = TALLENEX.Message.MessageExtension.GetMessageDataList(message);

        // The flag is set before starting the coroutine because the coroutine quits as soon as it
        // reads false. For an empty message the coroutine finishes at once, and textCallback runs
        // before this method returns.
        isMessageUpdate = true;
        StartCoroutine(MessageTextUpdate());
    }

    /// <summary>
    /// 次の文章までスキップする
    /// </summary>
    protected void SetMessageTextSkip() {
        // Clearing the flag below makes the running coroutine stop at its next character check, so
        // it does not overwrite this full text.
        txtMessage.text = TALLENEX.Message.MessageExtension.GetMessageComplete(nextMessageList);
        isMessageUpdate = false;

        if (textCallback != null) {
            textCallback();
            textCallback = null;
        }
    }

    /// <summary>
    /// 文章を一文字ずつ更新処理する
    /// </summary>
    /// <returns>The next text.</returns>
    private IEnumerator MessageTextUpdate() {
        string alreadyMessage = string.Empty;
        string bundle = string.Empty;

        // 文章更新処理処理
        for (int i = 0; i < nextMessageList.Count; i++) {
            for (int j = 0; j < nextMessageList[i].message.Length; j++) {
                // 次の文字送り処理が来たら、弾かれる
                if (!isMessageUpdate || j == nextMessageList[i].message.Length) {
                    yield break;
                }

                // 文字を分割して、装飾していく
                bundle = TALLENEX.Message.MessageExtension.GetMessageBundle(nextMessageList[i].message.Substring(0, j + 1), nextMessageList[i].messageType);
                txtMessage.text = alreadyMessage + bundle;

                // textWaitFrame分待機する
                for (int k = 0; k < textWaitFrame; k++) yield return null;
            }

            // これまでの文章を固定化する
            alreadyMessage += bundle;
        }

        // 全部の文字数表示した場合
        isMessageUpdate = false;

        // Only reached when typing finishes on its own. The skip path leaves through yield break
        // and runs the callback itself.
        if (textCallback != null) {
            textCallback();
            textCallback = null;
        }
    }

    /// <summary>
    /// 文章をそのまま更新する
    /// </summary>
    protected void SetMessageText(string message) {
        // 文字送り中に全部表示した場合は、前の文章をクリア、新しくセットする
        if (isMessageUpdate) {
            txtMessage.text = string.Empty;
        }
        isMessageUpdate = false;

        // 全て表示
        txtMessage.text = TALLENEX.Message.MessageExtension.GetMessageComplete(message);
    }

    #endregion

    /// <summary>
    /// The next-text button follows isActive. The skip button follows it only in gallery mode or
    /// when DebugManager exists with isNovelSkipButton set; otherwise it stays hidden.
    /// </summary>
    protected virtual void SetTextButtonsActive(bool isActive) {
        btnNextText.gameObject.SetActive(isActive);
        if (SingletonMonoBehaviour<DebugManager>.Instance != null) {
            if (SingletonMonoBehaviour<DebugManager>.Instance.isNovelSkipButton) {
                btnSkip.gameObject.SetActive(isActive);
            } else {
                btnSkip.gameObject.SetActive(isGallery ? isActive : false);
            }
        } else {
            btnSkip.gameObject.SetActive(isGallery ? isActive : false);
        }
    }

    public void SetGallery() {
        this.isGallery = true;
    }
}
