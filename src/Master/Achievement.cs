/*
 * Holds the achievement master rows and answers lookups by ID, plus the list of names. The ID
 * dictionary is built lazily from the serialized list on first access and then reused, so
 * GetAchievement and AchievementDictionary share the same map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Master
{
    /// <summary>
    /// 称号マスタ
    /// </summary>
    [Serializable]
    public class Achievement : SavableSingletonBase<Achievement>
    {
        [SerializeField] private List<AchievementInfo> _achievementList = new List<AchievementInfo>();

        /// <summary>
        /// Null until AchievementDictionary is first read, and never rebuilt afterwards. Rows added
        /// to the list later are therefore not seen by ID lookups.
        /// </summary>
        private Dictionary<int, AchievementInfo> _achievementDictionary;

        /// <summary>
        /// 称号ID をキーにした一覧（マスタの並び順）
        /// </summary>
        public Dictionary<int, AchievementInfo> AchievementDictionary
        {
            get
            {
                if (_achievementDictionary == null)
                {
                    _achievementDictionary = new Dictionary<int, AchievementInfo>();
                    foreach (var info in _achievementList)
                    {
                        // Uses indexer assignment rather than Add, so a duplicate ID does not
                        // throw; the later row replaces the earlier one.
                        _achievementDictionary[info.ID] = info;
                    }
                }
                return _achievementDictionary;
            }
        }

        /// <summary>
        /// 称号を取得（無ければ null）
        /// </summary>
        public AchievementInfo GetAchievement(int id)
        {
            AchievementInfo info;
            return AchievementDictionary.TryGetValue(id, out info) ? info : null;
        }

        /// <summary>
        /// 称号名の一覧（マスタの並び順）
        /// </summary>
        public List<string> GetAchievementNames()
        {
            // Builds a new list on every call, with one name per row, duplicates included.
            return _achievementList.ConvertAll(info => info.Name);
        }
    }

    /// <summary>
    /// 称号マスタの1行
    /// </summary>
    [Serializable]
    public class AchievementInfo
    {
        [SerializeField] private int achievement_id;
        [SerializeField] private string name;
        [SerializeField] private string profile;
        [SerializeField] private bool is_hint;

        public int ID { get { return achievement_id; } }
        public string Name { get { return name; } }
        public string Profile { get { return profile; } }
        /// <summary>
        /// 未取得時に広告でヒントを見られるか
        /// </summary>
        public bool IsHint { get { return is_hint; } }
    }
}
