using UnityEngine;
using UnityEngine.UI;
using TALLENEX.Novel;

/// <summary>
/// ギャラリーのボタン1つ分
/// 既読ならタイトルを表示してノベルを見返せる、未読なら解放条件を表示して押せない
/// </summary>
public class GalleryButtonContent : MonoBehaviour
{
    /// <summary> 解放条件の表示 </summary>
    private const string CONDITIONS_FORMAT = "ステージ{0}クリアで解放";

    [SerializeField]
    Button button = default;
    [SerializeField]
    Text txtTitle = default;

    /// <summary>
    /// 見返せる状態にする
    /// </summary>
    /// <param name="title"> ノベルのタイトル </param>
    /// <param name="novelId"> ノベルID </param>
    /// <param name="novelType"> 1:チュートリアル 2:ストーリー </param>
    public void SetButtonActive(string title, int novelId, int novelType)
    {
        txtTitle.text = title;
        button.interactable = true;
        button.SetAction(() =>
        {
            // ギャラリーのモーダルを通して、連打でも一度だけ開く
            GetComponentInParent<ModalGalley>().RequestButtnAction(() => NovelLoad.LoadStoryByGallery(novelId, novelType));
        });
    }

    /// <summary>
    /// 未読のため押せない状態にする
    /// </summary>
    /// <param name="conditions"> 解放条件 </param>
    public void SetButtonNotActive(int conditions)
    {
        txtTitle.text = string.Format(CONDITIONS_FORMAT, conditions);
        button.interactable = false;
        button.onClick.RemoveAllListeners();
    }
}
