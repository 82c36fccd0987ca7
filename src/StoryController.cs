/*
 * Plays a story novel. Initialize loads the pages for the novel id, hides the title and character,
 * and parks the message box below the screen. After OpenNovelWindow it runs a chained intro
 * animation and then shows the first page. The next and back buttons move currentPage through
 * storyInfoList, and stepping past the last page starts the close animation. Closing fades the
 * character, slides the box away, fades the background, invokes the stored callback and destroys
 * this object. On page 26 of one system story outside gallery mode, the user-name window opens,
 * and the page advances only after the name saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Master;
using DG.Tweening;

/// <summary>
/// ストーリー制御
/// </summary>
public class StoryController : NovelBase
{
  #region Valiables
  /// <summary>
  /// Whatever is assigned here in the inspector is replaced in Initialize.
  /// </summary>
  [SerializeField]
  private List<StoryInfo> storyInfoList;

  /// <summary>
  /// ユーザ名入力用ウィンドウ
  /// </summary>
  [SerializeField]
  private StoryUserNameInput inputWindow;

  /// <summary>
  /// キャラクタースプライト
  /// </summary>
  [SerializeField]
  private Sprite[] spCharaArray;

  /// <summary>
  /// タイトルテキスト
  /// </summary>
  [SerializeField]
  private Text txtTitle;
  #endregion

  #region Scenario Function  
  /// <summary>
  /// ストーリー読込、実行
  /// </summary>
  /// <param name="novelId"></param>
  /// <param name="callback"></param>
  public override void Initialize(int novelId, Action callback)
  {
    base.Initialize(novelId, callback);

    this.storyInfoList = SavableSingletonBase<Story>.Instance.GetStoryList(this.novelInfo.NovelID);

    this.txtTitle.text = "-" + this.novelInfo.Title + "-";

    this.txtTitle.color             = TALLENEX.Color.ACColor.transparent;
    this.txtTitle.transform.localPosition = new Vector3(50.0f,0f,0f);
    this.imgCharactor.color         = TALLENEX.Color.ACColor.transparent;

    this.txtMessage.transform.parent.localPosition = new Vector3(0f, -600.0f,0f);
    // ImgID is 1-based into spCharaArray, so ImgID 1 selects element 0.
    this.imgCharactor.sprite        = spCharaArray[storyInfoList[0].ImgID - 1];

    //開始
    OpenNovelWindow(() =>
    {
      // Text and buttons stay off until the whole intro chain finishes, so input cannot start
      // paging mid-animation.
      StartUiSlideIn(() =>{
        SetNext(currentPage);
        SetTextButtonsActive(true);
      });
    });
  }

  /// <summary>
  /// スライドして読込む
  /// </summary>
  /// <param name="callback"></param>
  void StartUiSlideIn(Action callback)
  {
    // This drift from x=50 to x=-50 runs alongside the fade chain and is not awaited. Its 4.5 s
    // equals the chain total: 0.5 fade-in, 2.5 wait, 0.5 fade-out, 0.5 box slide and 0.5 character
    // fade.
    this.txtTitle.transform.DOLocalMoveX(-50.0f,4.5f, false);

    // In gallery mode the title fades to black, otherwise to white.
    this.txtTitle.DOColor(isGallery ? UnityEngine.Color.black : UnityEngine.Color.white, 0.5f).OnComplete(() =>
    {

      StartCoroutine(Wait(2.5f, () =>
      {
        this.txtTitle.DOColor(TALLENEX.Color.ACColor.GetTransparent(this.txtTitle.color), 0.5f).OnComplete(() =>
        {
          this.txtMessage.transform.parent.DOLocalMoveY(0f, 0.5f, false).OnComplete(() =>
          {
            this.imgCharactor.DOColor(UnityEngine.Color.white, 0.5f).OnComplete(() =>
            {
              callback();
            });
          });
        });
      }));
    });
  }

  /// <summary>
  /// ページ送り
  /// </summary>
  protected override void OnNextTextButtonDown()
  {
    base.OnNextTextButtonDown();

    if (currentPage > storyInfoList.Count) { return; }

    // While the message is still being written out, the first press completes it instead of
    // turning the page.
    if (isMessageUpdate)
    {
      SetMessageTextSkip();
      return;
    }

    currentPage++;

    // With 10 pages, pressing next on page 9 makes currentPage 10, which equals Count, so the
    // window closes.
    if (currentPage >= storyInfoList.Count)
    {
      CloseNovelWindow();
      return;
    }
    else
    {
      CheckNextText(currentPage);
    }
  }
  /// <summary>
  /// ページ戻し
  /// </summary>
  protected override void OnBackTextButtonDown()
  {
    base.OnBackTextButtonDown();

    // Page 0 is the lower bound, so a press there is only logged.
    if (currentPage <= 0)
    {
      ACDebug.LogRed("これ以上ページを戻せません");
      return;
    }

    currentPage--;
    if (currentPage >= 0)
    {
      // Going back uses SetMessageText, while paging forward goes through SetNextMessageText.
      imgCharactor.sprite = spCharaArray[storyInfoList[currentPage].ImgID - 1];
      SetMessageText(storyInfoList[currentPage].Text);
    }
  }

  /// <summary>
  /// ノベルを終了する
  /// </summary>
  protected override void CloseNovelWindow()
  {
    // Buttons are disabled first so that no page presses arrive during the close animation.
    SetTextButtonsActive(false);

    this.imgCharactor.DOColor(TALLENEX.Color.ACColor.transparent, 0.5f).OnComplete(() =>
    {
      this.txtMessage.transform.parent.DOLocalMoveY(-600.0f, 0.5f, false).OnComplete(() =>
      {
        this.bg.DOColor(TALLENEX.Color.ACColor.transparent, 0.5f).OnComplete(() =>
        {
          ACDebug.LogYellow("ノベル終了");

          if (callback != null)
          {
            callback();
          }
          
          // The callback runs before the object is destroyed.
          Destroy(gameObject);
        });
      });
    });
  }

  /// <summary>
  /// ユーザ名テキスト分岐判定
  /// </summary>
  /// <param name="currentPage"></param>
  private void CheckNextText(int currentPage)
  {
    //26行目の入力フォーム
    if (currentPage == 26 && novelInfo.NovelID == (int)Master.Novel.NovelID.SYSTEM_STORY_MIKO_WORLD && !isGallery)
    {
      // This branch applies only on page 26 of that one novel and never in gallery mode.
      SetNextMessageUserNameInput(currentPage);
    }
    else
    {
      SetNext(currentPage);
    }
  }

  /// <summary>
  /// ユーザ名の入力しないと次ページ行かない用
  /// </summary>
  private void SetNextMessageUserNameInput(int currentPage)
  {
    //ページ指定しないとスキップしてストーリー終わっちゃう
    currentPage = 26;
  
    // On a successful save, OnNextTextButtonDown advances 26 to 27. On failure, the error text is
    // shown and currentPage drops to 25, so the next press increments to 26 and reopens the input.
    SetNext(currentPage, () =>
    {
      //名前入力画面に戻る
      inputWindow.OpenUserNameInputWindow(() =>
      {
        OnNextTextButtonDown();
      },() =>
      {
        //保存に失敗するとここに戻ってくる
        SetNextMessageText(SavableSingletonBase<Story>.Instance.GetUserNameInputErrorMessage(), null);
        this.currentPage = 25;
      });
    });
  }

  /// <summary>
  /// 反映
  /// </summary>
  /// <param name="page"></param>
  /// <param name="callback"></param>
  void SetNext(int page, Action callback = null)
  {
    // The sprite and text for one page are both taken from the same storyInfoList entry.
    this.imgCharactor.sprite = spCharaArray[storyInfoList[page].ImgID - 1];
    SetNextMessageText(storyInfoList[page].Text, callback);
  }

  /// <summary>
  /// うえいと時間
  /// </summary>
  /// <param name="waitTime"></param>
  /// <param name="action"></param>
  /// <returns></returns>
  IEnumerator Wait(float waitTime, Action action)
  {
    // Used only by the intro to hold the title on screen for a set time.
    yield return new WaitForSeconds(waitTime);
    action();
  }

  /// <summary>
  /// スキップ時モーダル挟んだほうがいい
  /// </summary>
  protected override void OnSkipButtonDown()
  {
    base.OnSkipButtonDown();

    // The modal's confirm action runs CloseNovelWindow, and the other choice has no action.
    var modalObj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/ModalConfirmation")) as GameObject);

    var modal = modalObj.GetComponent<ModalConfirmation>();

    modal.SetText("スキップ", "ストーリーを終了しますか？", "はい", "いいえ");
    modal.SetAction( CloseNovelWindow, null);
    modal.InitModal();
  }
  #endregion
}
