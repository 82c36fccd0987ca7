/*
 * Holds the tutorial pages for all novels and returns one novel's pages sorted by page, each with
 * a character image, an explanatory image and text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Master
{
    /// <summary>
    /// チュートリアルの本文マスタ
    /// </summary>
    [Serializable]
    public class Tutorial : SavableSingletonBase<Tutorial>
    {
        [SerializeField] private List<TutorialInfo> _tutorialList = new List<TutorialInfo>();

        /// <summary>
        /// ノベルのページ一覧（ページ順）
        /// </summary>
        public List<TutorialInfo> GetTutorialList(int novelId)
        {
            // Filters and then stable-sorts by Page, so equal page numbers keep master order. A
            // new list is built on every call, and it is empty if the novel has no pages.
            return _tutorialList.Where(info => info.NovelID == novelId).OrderBy(info => info.Page).ToList();
        }
    }

    /// <summary>
    /// チュートリアルの1ページ
    /// </summary>
    [Serializable]
    public class TutorialInfo
    {
        [SerializeField] private int novel_id;
        [SerializeField] private int page;
        [SerializeField] private int img_id;
        /// <summary>
        /// Used as the number in the image path shown below, so every value needs a matching
        /// texture.
        /// </summary>
        [SerializeField] private int tuto_img_id;
        [SerializeField] private string text;

        public int NovelID { get { return novel_id; } }
        public int Page { get { return page; } }
        /// <summary>
        /// キャラクター画像（1 から）
        /// </summary>
        public int ImgID { get { return img_id; } }
        /// <summary>
        /// 説明画像 Texture/Novel/Tutorial/Info/tuto_{TutoImgID}
        /// </summary>
        public int TutoImgID { get { return tuto_img_id; } }
        public string Text { get { return text; } }
    }
}
