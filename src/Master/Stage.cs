/*
 * Holds stage rows and finds stages by ID or by a map and difficulty pair. It also lists the stage
 * IDs for a map and all stage names. ID lookup goes through a dictionary built once on first use;
 * the other queries scan the list on every call and keep master order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Master
{
    /// <summary>
    /// ステージマスタ
    /// </summary>
    [Serializable]
    public class Stage : SavableSingletonBase<Stage>
    {
        [SerializeField] private List<StageInfo> _stageList = new List<StageInfo>();

        /// <summary>
        /// Null until the first GetStage(id) call. Later changes to the list are not seen, and a
        /// duplicate ID keeps the last row.
        /// </summary>
        private Dictionary<int, StageInfo> _stageDictionary;

        /// <summary>
        /// ステージを取得（無ければ null）
        /// </summary>
        public StageInfo GetStage(int id)
        {
            if (_stageDictionary == null)
            {
                _stageDictionary = new Dictionary<int, StageInfo>();
                foreach (var info in _stageList)
                {
                    _stageDictionary[info.ID] = info;
                }
            }
            StageInfo result;
            return _stageDictionary.TryGetValue(id, out result) ? result : null;
        }

        /// <summary>
        /// マップと難易度からステージを取得（無ければ null）
        /// </summary>
        public StageInfo GetStage(int mapType, int difficulty)
        {
            // Returns the first row that matches both values; the pair is not indexed.
            return _stageList.Find(info => info.MapType == mapType && info.Difficulty == difficulty);
        }

        /// <summary>
        /// マップに属するステージID の一覧（マスタの並び順）
        /// </summary>
        public List<int> GetStageIds(int mapType)
        {
            // Filters and then projects, so a map with no stages gives an empty list, not null.
            return _stageList.FindAll(info => info.MapType == mapType).ConvertAll(info => info.ID);
        }

        /// <summary>
        /// ステージ名の一覧（マスタの並び順）
        /// </summary>
        public List<string> GetStageNames()
        {
            return _stageList.ConvertAll(info => info.Name);
        }
    }

    /// <summary>
    /// ステージマスタの1行
    /// </summary>
    [Serializable]
    public class StageInfo
    {
        [SerializeField] private int stage_id;
        [SerializeField] private string name;
        [SerializeField] private int map_type;
        [SerializeField] private int difficulty;
        /// <summary>
        /// Display texts for the map and the difficulty, returned as stored.
        /// </summary>
        [SerializeField] private string map_profile;
        [SerializeField] private string difficulty_profile;

        public int ID { get { return stage_id; } }
        public string Name { get { return name; } }
        /// <summary>
        /// 1～4:通常 5:病魔ボス 6:エンドレス
        /// </summary>
        public int MapType { get { return map_type; } }
        /// <summary>
        /// 1～4、5 はエンドレス
        /// </summary>
        public int Difficulty { get { return difficulty; } }
        public string MapProfile { get { return map_profile; } }
        public string DifficultyProfile { get { return difficulty_profile; } }
    }
}
