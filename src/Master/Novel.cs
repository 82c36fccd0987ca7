/*
 * Holds the novel master rows, both tutorials and stories, with enum IDs for the novels that code
 * opens directly. Lookups scan the list on every call: by novel ID, by type, or by the stage whose
 * clear triggers a novel. Where one result is returned, the first matching row wins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Master
{
    /// <summary>
    /// ノベル（チュートリアル、ストーリー）マスタ
    /// </summary>
    [Serializable]
    public class Novel : SavableSingletonBase<Novel>
    {
        /// <summary>
        /// コードから直接呼ぶノベルのID
        /// </summary>
        public enum NovelID
        {
            /// <summary>
            /// Values must equal novel_id in the master rows, because GetNovel compares them as
            /// ints.
            /// </summary>
            TUTO_TRAINING = 1,
            TUTO_OPERATION = 2,
            TUTO_RESULT = 3,
            TUTO_EQUIPMENT = 4,
            TUTO_ENEMY_BOOK = 5,
            STORY_1_1 = 104,            // ステージ1クリア後のストーリー
            SYSTEM_STORY_MIKO_WORLD = 200,
        }

        /// <summary>
        /// 1:チュートリアル 2:ストーリー
        /// </summary>
        public enum NovelType
        {
            /// <summary>
            /// Compared with NovelInfo.NovelType through a cast, so the values must match the
            /// stored novel_type numbers.
            /// </summary>
            TUTORIAL = 1,
            STORY = 2,
        }

        [SerializeField] private List<NovelInfo> _novelList = new List<NovelInfo>();

        /// <summary>
        /// ノベルを取得（無ければ null）
        /// </summary>
        public NovelInfo GetNovel(int novelId)
        {
            return _novelList.Find(info => info.NovelID == novelId);
        }

        /// <summary>
        /// 種類ごとのノベル一覧（マスタの並び順）
        /// </summary>
        public List<NovelInfo> GetNovelInfoList(NovelType type)
        {
            // Returns a new list, which is empty rather than null when no row has that type.
            return _novelList.FindAll(info => info.NovelType == (int)type);
        }

        /// <summary>
        /// ステージクリアで見るノベルがあるか
        /// </summary>
        public bool CheckStageClearNovel(int stageId)
        {
            // True exactly when GetNovelInfoForStageId finds a row, so stage 0 always gives false.
            return GetNovelInfoForStageId(stageId) != null;
        }

        /// <summary>
        /// ステージクリアで見るノベルを取得（無ければ null）
        /// </summary>
        public NovelInfo GetNovelInfoForStageId(int stageId)
        {
            // Rows with stage_id 0 mean "no stage", so without this guard, stage 0 would match the
            // first such row.
            if (stageId == 0)
            {
                return null;
            }
            return _novelList.Find(info => info.StageID == stageId);
        }
    }

    /// <summary>
    /// ノベルマスタの1行
    /// </summary>
    [Serializable]
    public class NovelInfo
    {
        [SerializeField] private int novel_id;
        [SerializeField] private string title;
        [SerializeField] private int novel_type;
        [SerializeField] private int conditions;
        [SerializeField] private int stage_id;

        public int NovelID { get { return novel_id; } }
        public string Title { get { return title; } }
        /// <summary>
        /// Novel.NovelType の値
        /// </summary>
        public int NovelType { get { return novel_type; } }
        /// <summary>
        /// 解放条件（ギャラリーで未読のときに表示）
        /// </summary>
        public int Conditions { get { return conditions; } }
        /// <summary>
        /// クリアでこのノベルを見るステージ（0 はなし）
        /// </summary>
        public int StageID { get { return stage_id; } }
    }
}
