/*
 * Builds the gallery list for one novel type. It clones the template button until there is one
 * entry per novel, then fills each entry as playable if the novel has been read or as locked with
 * its unlock conditions. It sizes the scroll content to fit and resets the scroll position one
 * frame later. Button presses queued through RequestButtnAction run in the next Update, and only
 * one is held at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModalGalley : ModalBase
{
    /// <summary> ノベルのタイプ </summary>
    [SerializeField]
    Master.Novel.NovelType novelType = default;

    /// <summary> 管理用リスト </summary>
    [SerializeField]
    List<GalleryButtonContent> galleryContentList = default;
    /// <summary> ギャラリーに配置するプレハブ </summary>
    [SerializeField]
    GameObject objGalleryContent = default;

    /// <summary> モーダルのタイトル </summary>
    [SerializeField]
    Text txtModalTitle = default;
    [SerializeField]
    RectTransform rtContent = default;

    private Action btnAction = null;

    /// <summary> モーダルのタイトル文字 </summary>
    const string TUTORIAL_MODAL_TITLE = "チュートリアル";
    const string STORY_MODAL_TITLE = "思ひ出";

    /// <summary>
    /// ギャラリー初期化処理
    /// </summary>
    public override void InitModal()
    {
        List<Master.NovelInfo> novelInfoList = SavableSingletonBase<Master.Novel>.Instance.GetNovelInfoList(novelType);
        // The pool only grows; with 5 novels and 3 buttons, 2 clones are added. Extra buttons
        // beyond the novel count are left unchanged here.
        if (novelInfoList.Count > galleryContentList.Count)
        {
            var missingCount = novelInfoList.Count - galleryContentList.Count;
            for (var i = 0; i < missingCount; i++)
            {
                // Clones are given the template's parent, so they go into the same layout
                // container.
                var content = Instantiate(objGalleryContent, objGalleryContent.transform.parent);
                galleryContentList.Add(content.GetComponent<GalleryButtonContent>());
            }
        }

        for (var i = 0; i < novelInfoList.Count; i++)
        {
            if (SingletonMonoBehaviour<GameManager>.Instance.UserNovel.CheckAlreadyReadNovel(novelInfoList[i].NovelID))
            {
                galleryContentList[i].SetButtonActive(novelInfoList[i].Title, novelInfoList[i].NovelID, (int)novelType);
            }
            else
            {
                galleryContentList[i].SetButtonNotActive(novelInfoList[i].Conditions);
            }
        }

        if (novelType == Master.Novel.NovelType.TUTORIAL)
        {
            txtModalTitle.text = TUTORIAL_MODAL_TITLE;
        }
        else if (novelType == Master.Novel.NovelType.STORY)
        {
            txtModalTitle.text = STORY_MODAL_TITLE;
        }

        // Content height is the template height times the novel count; for example, 120 × 5 = 600.
        rtContent.sizeDelta = new Vector2(0, (objGalleryContent.GetComponent<RectTransform>().sizeDelta.y * novelInfoList.Count));
        // Wait yields for one frame, so the scroll position is reset only after this frame has
        // been processed.
        StartCoroutine(Wait(() =>
        {
            rtContent.anchoredPosition = Vector2.zero;
        }));
        base.InitModal();
    }

    /// <summary>
    /// 待機用
    /// </summary>
    /// <param name="action"> 待機終了後に実行したい処理 </param>
    System.Collections.IEnumerator Wait(Action action)
    {
        yield return null;
        action();
    }

    /// <summary>
    ///　リセットと呼ばれた際に初期化する必要があるなら呼ぶ
    /// </summary>
    /// <param name="novelType"> ノベルのタイプ </param>
    public void SetNovelType(Master.Novel.NovelType novelType)
    {
        this.novelType = novelType;
    }

    /// <summary>
    /// A queued action runs once with a tap sound and is then cleared, which frees the slot for the
    /// next request.
    /// </summary>
    private void Update()
    {
        /// 二度目移行の起動はアニメーションに邪魔漢字がするからガード
        if (btnAction != null)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_ui_tap");
            btnAction();
            btnAction = null;
        }
    }
    /// <summary>
    /// 待ってほしい実行処理
    /// </summary>
    public void RequestButtnAction(Action action)
    {
        // While an action is pending, later requests are dropped rather than queued.
        if (btnAction == null)
        {
            btnAction = action;
        }
    }
}
