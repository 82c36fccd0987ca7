/*
 * Lays out a horizontal strip of tutorial images with one slot per distinct TutoImgID and scrolls
 * it to the requested image. SetTutorialImages clones a template for each id not yet present,
 * loads its sprite from Resources and records the slot index. SetContentPosition finds the slot
 * for an id and moves the content to minus slot times the image width.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Master;
using DG.Tweening;

public class TutorialImageSetter : MonoBehaviour
{
  [Serializable]
  class TutoImagePack
  {
    /// <summary>
    /// Zero-based slot position of the image within the strip.
    /// </summary>
    public int num;
    public int imgId;
    public TutoImagePack(int num, int imgId)
    {
      this.num = num;
      this.imgId = imgId;
    }
  }

  private const string TUTORIAL_TEXTURE_PATH = "Texture/Novel/Tutorial/Info/tuto_";

  /// <summary>
  /// 全tutoImageIdと、そのオブジェクト紐づけクラスリスト
  /// </summary>
  [SerializeField]
  private List<TutoImagePack> tutoImagePackList = new List<TutoImagePack>();

  /// <summary>
  /// 今表示してるTutoImageId
  /// ⇒ tutoimageはボタンのページに1:1で対応している。
  /// ボタンからはページしか判断できないので、
  /// tutoimageIdで判断する場合があるので
  /// 判断要員を保持しておく
  /// </summary>
  [SerializeField]
  private int currentTutoImgId;
  #region Public Function
  /// <summary>
  /// 表示する画像指定位置まで移動
  /// </summary>
  /// <param name="tutoImgId"></param>
  public void SetContentPosition(int tutoImgId)
  {
    //移動処理をかませなくていい場合
    if (currentTutoImgId == tutoImgId) return;

    //あとで処理必要だし、保持しておく
    currentTutoImgId = tutoImgId;

    // An id that is not in the list leaves this default, so the strip scrolls to slot 0.
    TutoImagePack pack = new TutoImagePack(0,0);
    // No break here, so the last match wins. Ids are unique because SetTutorialImages skips
    // duplicates. With a 800-wide image in slot 2, the content moves to x = -1600.
    for (int i = 0; i < tutoImagePackList.Count; i++)
    {
      if (tutoImagePackList[i].imgId == tutoImgId)
      {
        pack = tutoImagePackList[i];
      }
    }

    //移动
    trTutoContents.DOLocalMoveX(-rtImgContent.sizeDelta.x * pack.num, 0.2f, false);
  }

  /// <summary>
  /// チュートリアルIDの分だけ画像反映させる
  /// </summary>
  /// <param name="tutorialInfoList"></param>
  public void SetTutorialImages(List<TutorialInfo> tutorialInfoList)
  {
    //tutoimageの数、チュートリアルの説明は結びついてる
    //会話文最初、会話の説明がその画像をもとに出てくることが多いので。
    for (int i = 0; i < tutorialInfoList.Count; i++)
    {
      bool isAlready = false;
      // Skips ids that already have an image, so pages sharing an image reuse one slot.
      for(int j = 0; j < tutoImagePackList.Count; j++)
      {
        if (tutoImagePackList[j].imgId == tutorialInfoList[i].TutoImgID)
        {
          isAlready = true;
          break;
        }
      }

      //画像まだ生成されてなかったら生成する
      if (!isAlready)
      {
        var imageObject = UnityEngine.Object.Instantiate(objTutoImage, objTutoImage.transform.parent);
        var image = imageObject.GetComponent<Image>();
        imageObject.SetActive(true);
        // The sprite path is the prefix plus the id, for example "tuto_3" for id 3.
        image.sprite = Resources.Load<Sprite>(TUTORIAL_TEXTURE_PATH + tutorialInfoList[i].TutoImgID);
        // The slot is the count before adding, so new images get slots 0, 1, 2 and so on in
        // first-seen order.
        tutoImagePackList.Add(new TutoImagePack(tutoImagePackList.Count, tutorialInfoList[i].TutoImgID));
      }
    }
  }
  #endregion
  #region Valiables
  [SerializeField]
  private GameObject objTutoImage;
  
  [SerializeField]
  private Transform trTutoContents;

  [SerializeField]
  private RectTransform rtImgContent;

  #endregion
}
