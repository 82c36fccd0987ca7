/*
 * One map button on the stage menu, holding the stage data that MenuStage writes into it. It
 * reveals its stage in one of two ways: ReleaseStage slides and fades the covering cloud after a
 * delay, while SetStage fades it at once. isReleaseProduct is true while the slide is pending, so
 * SetStage leaves an animating button alone.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StageButton : ButtonBase
{
    [SerializeField]
    Image cloud;    // 雲アイコン

    [SerializeField]
    Image demon;    // 悪魔アイコン

    [SerializeField]
    Image clearMark;    // クリアマーク

    [SerializeField]
    Button button;

    [SerializeField]
    float moveTime = 1f;

    [SerializeField]
    float fadeTime = 0.5f;

    // ステージ解放までの移動距離
    [SerializeField]
    float moveDistance;

    // ステージ名
    string stageName;

    // ステージボタンの解説
    string fraverText;

    // 最大難易度
    int maxDifficulty;

    // 製品版解放
    bool isReleaseProduct = false;

    // プロパティ

    /// <summary>
    /// ステージ解放変数
    /// </summary>
    public bool IsRelease
    {
        get { return isRelease; }
        set { isRelease = value; }
    }

    /// <summary>
    /// ステージ名プロパティ
    /// </summary>
    public string StageName
    {
        get { return stageName; }
        set { stageName = value; }
    }

    /// <summary>
    /// ステージボタンの解説
    /// </summary>
    public string FraverText
    {
        get { return fraverText; }
        set { fraverText = value; }
    }

    /// <summary>
    /// 最大難易度
    /// </summary>
    public int MaxDifficulty
    {
        get { return maxDifficulty; }
        set { maxDifficulty = value; }
    }

    /// <summary>
    /// 製品版解放
    /// </summary>
    public bool IsReleaseProduct
    {
        get { return isReleaseProduct; }
        set { isReleaseProduct = value; }
    }
 
    /// <summary>
    /// ステージ解放処理
    /// </summary>
    public void ReleaseStage()
    {
        isReleaseProduct = true;

        Sequence sequence = DOTween.Sequence();
        Vector3 pos = cloud.rectTransform.anchoredPosition;

        // After a 1 s wait, the cloud moves by moveDistance and fades while the button image turns
        // white, all over moveTime. The button becomes clickable as soon as the sequence starts.
        sequence.AppendInterval(1.0f);
        sequence.Append(cloud.rectTransform.DOAnchorPosX(pos.x + moveDistance, moveTime)).Join(
                cloud.DOColor(new Color(1f, 1f, 1f, 0f), moveTime)).OnStart(() => {
                    button.interactable = true;
                }).Join(
                buttonImage.DOColor(Color.white, moveTime)).OnKill(()=> {
                    cloud.gameObject.SetActive(false);
                    isReleaseProduct = false;
                });
    }

    /// <summary>
    /// ステージ解放処理
    /// </summary>
    public void SetStage()
    {
        if (!isReleaseProduct)
        {
            // The cloud object is hidden only once the fade tween ends and is killed.
            cloud.DOColor(new Color(1f, 1f, 1f, 0f), fadeTime).OnKill(() => {
                cloud.gameObject.SetActive(false);
            });
            button.interactable = true;
            buttonImage.color = Color.white;
        }
    }

    /// <summary>
    /// ボタン表示
    /// </summary>
    public void SetButton()
    {
        this.gameObject.SetActive(true);
        buttonImage.DOFade(1f, fadeTime);
    }

    /// <summary>
    /// 悪魔デザイン
    /// </summary>
    public void SetDemonDisplay()
    {
        demon.gameObject.SetActive(true);
    }

    /// <summary>
    /// クリアマークステージチェック
    /// </summary>
    public void CheckClearMark(int mapType)
    {
        var ids = SavableSingletonBase<Master.Stage>.Instance.GetStageIds(mapType);
        int count = 0;

        foreach (var id in ids)
        {
            if (TALLENEX.Prefs.ACPrefs.GetBool(TALLENEX.Prefs.PrefsType.STAGE_CLEAR, false, id))
            {
                ++count;
            }
        }

        // The mark needs every stage id of the map type to be cleared. With 2 of 3 cleared nothing
        // shows, and an empty id list counts as all cleared.
        if (count == ids.Count)
        {
            clearMark.gameObject.SetActive(true);
        }
    }
}
