/*
 * Plays a tutorial novel. Initialize loads the pages, clones one point button per page, hands the
 * pages to the image setter, and moves the character, text box and image panel off screen. It then
 * slides them in one after another and shows page 0. The next, back and point buttons all set
 * currentPage and call ToNextMessageText. That method updates the character sprite, the
 * highlighted point button, the image scroll position and the text. Skip asks for confirmation
 * through a modal before closing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Master;
using DG.Tweening;

/// <summary>
/// チュートリアル制御
/// </summary>
public class TutorialController : NovelBase
{
  #region Valiables
  /// <summary>
  /// インフォメーションリスト
  /// </summary>
  [SerializeField]
  private List<TutorialInfo> tutorialInfoList;

  /// <summary>
  /// ポイントボタンリスト
  /// </summary>
  private List<Image> imgPointButtonList = new List<Image>();

  [Header("チュートリアル設定用変数")]
  [SerializeField]
  private Text txtTitle;

  [SerializeField]
  private Transform trTutoImage;
  [SerializeField]
  private Transform trTextObject;

  [SerializeField]
  private Button pointButton;

  [SerializeField]
  private TutorialImageSetter imgSetter;

  [SerializeField]
  private Sprite spPointButtonOn;

  [SerializeField]
  private Sprite spPointButtonOff;

  [SerializeField]
  private Sprite[] spTutoCharaArray;

  #endregion

  #region Public Function
  /// <summary>
  /// チュートリアル読込、実行
  /// </summary>
  /// <param name="novelId"></param>
  /// <param name="callback"></param>
  public override void Initialize(int novelId, Action callback = null)
  {
    base.Initialize(novelId, callback);

    // Replaces any inspector-assigned list. The list needs at least one page for the first
    // ToNextMessageText call.
    tutorialInfoList = SavableSingletonBase<Tutorial>.Instance.GetTutorialList(this.novelInfo.NovelID);

    for (int i = 0; i < tutorialInfoList.Count; i++)
    {
      // A per-iteration copy, so each button's closure keeps its own page rather than sharing the
      // loop variable.
      int page = i;
      // Clones the template under its own parent, so the clones sit beside the template in the
      // same layout.
      var button = UnityEngine.Object.Instantiate(pointButton.gameObject, pointButton.transform.parent).GetComponent<Button>();
      button.gameObject.SetActive(true);
      button.SetAction(() =>{ OnPointButtonDown(page); });

      // The list index equals the page number, which SetPointButtonColor relies on.
      imgPointButtonList.Add(button.gameObject.GetComponent<Image>());
    }

    imgSetter.SetTutorialImages(tutorialInfoList);

    txtTitle.text = novelInfo.Title;

    //キャラクター系初期化
    imgCharactor.transform.localPosition = new Vector3(-500.0f, 0.0f, 0.0f);
    trTextObject.localPosition           = new Vector3(0.0f, -600.0f, 0.0f);
    // Start positions for the slide-in. The character is off to the left, the text box below and
    // the image panel to the right.
    trTutoImage.localPosition = new Vector3(1200.0f, 50.0f, 0f);

    //開始
    OpenNovelWindow(() =>
    {
      StartUiSlideIn(() => 
      {
        // The first page uses the animated text path (isTextUpdate true).
        ToNextMessageText(currentPage, true);
        SetTextButtonsActive(true);
      });
    });
  }

  /// <summary>
  /// スライド表示(チュートリアル用)
  /// </summary>
  /// <param name="callback"></param>
  void StartUiSlideIn(Action callback)
  {
    this.imgCharactor.transform.DOLocalMoveX(0.0f, 0.5f, false).OnComplete(() =>
    {
      this.trTextObject.DOLocalMoveY(0.0f, 0.5f, false).OnComplete(() =>
      {
        this.trTutoImage.DOLocalMoveX(0.0f, 0.5f, false).OnComplete(() =>
        {
          callback();
        });
      });
    });
  }

  /// <summary>
  /// ページ送り
  /// </summary>
  protected override void OnNextTextButtonDown()
  {
    base.OnNextTextButtonDown();

    // Past the last page the window is already closing.
    if (currentPage >= tutorialInfoList.Count) { return; }

    // While text is still being written out, the press only completes it.
    if (isMessageUpdate)
    {
      SetMessageTextSkip();
      return;
    }

    currentPage++;

    // Moving past the last page closes the window instead of showing a page.
    if (currentPage >= tutorialInfoList.Count)
    {
      CloseNovelWindow();
    }
    else
    {
      //反映
      ToNextMessageText(currentPage, true);
    }
  }

  /// <summary>
  /// ページ戻し
  /// </summary>
  protected override void OnBackTextButtonDown()
  {
    base.OnBackTextButtonDown();

    // Page 0 is the lower bound.
    if (currentPage <= 0)
    {
      ACDebug.LogRed("これ以上ページを戻せません");
      return;
    }

    currentPage--;

    //反映
    if (currentPage >= 0)
    {
      // Going back passes isTextUpdate false, so SetMessageText is used instead of the animated
      // path.
      ToNextMessageText(currentPage);
    } 
  }

  /// <summary>
  /// ページの左下ボタン押下
  /// </summary>
  /// <param name="page"></param>
  private void OnPointButtonDown(int page)
  {
    // A point button jumps straight to its page, without the typing check that the next button
    // makes.
    currentPage = page;

    ToNextMessageText(currentPage);
  }

  /// <summary>
  /// 文章反映
  /// </summary>
  /// <param name="page"></param>
  /// <param name="isTextUpdate"></param>
  void ToNextMessageText(int page,bool isTextUpdate = false)
  {
    // ImgID is 1-based into spTutoCharaArray.
    imgCharactor.sprite = spTutoCharaArray[tutorialInfoList[page].ImgID - 1];
    SetPointButtonColor(page);

    // The setter skips the scroll when the image id is unchanged, so consecutive pages that share
    // an image do not move it.
    imgSetter.SetContentPosition(tutorialInfoList[page].TutoImgID);

    if (isTextUpdate)
    {
      SetNextMessageText(tutorialInfoList[page].Text);
    }
    else
    {
      SetMessageText(tutorialInfoList[page].Text);
    }
  }

  /// <summary>
  /// 下に出てるポイントボタン側の割り振り
  /// </summary>
  /// <param name="page"></param>
  void SetPointButtonColor(int page)
  {
    // All buttons are reset to the off sprite, then only the current page's button is set on. For
    // page 2, index 2 ends up lit.
    for (int i = 0; i < imgPointButtonList.Count; i++)
      {
        if(imgPointButtonList[i].sprite != spPointButtonOff)
        { 
          imgPointButtonList[i].sprite = spPointButtonOff;
        }
      }

      imgPointButtonList[page].sprite = spPointButtonOn;
  }

  /// <summary>
  /// スキップボタン押下時
  /// </summary>
  protected override void OnSkipButtonDown()
  {
    base.OnSkipButtonDown();

    var modalObj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/ModalConfirmation")) as GameObject);

    var modal = modalObj.GetComponent<ModalConfirmation>();

    modal.SetText("スキップ", "チュートリアルを終了しますか？", "はい", "いいえ");
    modal.SetAction(CloseNovelWindow, null);
    modal.InitModal();
  }

  /// <summary>
  /// ボタン表示切り替え
  /// </summary>
  /// <param name="isActive"></param>
  protected override void SetTextButtonsActive(bool isActive)
  {
    base.SetTextButtonsActive(isActive);
    // Beyond the base toggle, the back-text button is shown or hidden together with the others.
    btnBackText.gameObject.SetActive(isActive);
  }

#endregion
}
