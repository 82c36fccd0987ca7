/*
 * Holds the story pages for all novels and returns one novel's pages in page order. It also
 * supplies a fixed error message for rejected user names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Master
{
    /// <summary>
    /// ストーリーの本文マスタ
    /// </summary>
    [Serializable]
    public class Story : SavableSingletonBase<Story>
    {
        /// <summary>
        /// ユーザ名の保存に失敗したときの文章
        /// </summary>
        private const string USER_NAME_INPUT_ERROR_MESSAGE = "その名前は使用できません。\n別の名前を入力してください。";

        [SerializeField] private List<StoryInfo> _storyList = new List<StoryInfo>();

        /// <summary>
        /// ノベルのページ一覧（ページ順）
        /// </summary>
        public List<StoryInfo> GetStoryList(int novelId)
        {
            // Filters by novel and then sorts by Page. OrderBy is stable, so pages with the same
            // number keep master order; an unknown novel gives an empty list.
            return _storyList.Where(info => info.NovelID == novelId).OrderBy(info => info.Page).ToList();
        }

        public string GetUserNameInputErrorMessage()
        {
            // A constant in code rather than a master row, so it does not change when the master
            // data is updated.
            return USER_NAME_INPUT_ERROR_MESSAGE;
        }
    }

    /// <summary>
    /// ストーリーの1ページ
    /// </summary>
    [Serializable]
    public class StoryInfo
    {
        [SerializeField] private int novel_id;
        [SerializeField] private int page;
        [SerializeField] private int img_id;
        [SerializeField] private string text;

        public int NovelID { get { return novel_id; } }
        public int Page { get { return page; } }
        /// <summary>
        /// キャラクター画像（1 から）
        /// </summary>
        public int ImgID { get { return img_id; } }
        /// <summary>
        /// 本文（@ で囲むと赤字）
        /// </summary>
        public string Text { get { return text; } }
    }
}
