/*
 * Holds the ranking list loaded through SavableSingletonBase and exposes each entry's fields
 * read-only; the encrypted JSON is saved in a folder named after the Ranking namespace.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Ranking
{
    [Serializable]
    public class Ranking: SavableSingletonBase<Ranking>
    {
        [SerializeField] private List<RankingInfo> _rankingList;

        public RankingInfo GetRankingInfo(int id)
        {
            // Reads the shared static instance rather than this object; First throws
            // InvalidOperationException when no entry has the id.
            return instance._rankingList.First( x => x.UserID == id );
        }

        public List<RankingInfo> GetRankingList
        {
            get { return _rankingList; }
        }
    }

    [Serializable]
    public class RankingInfo
    {
        /// <summary>
        /// These field names are the JSON keys that JsonUtility maps, so they must match the saved
        /// data.
        /// </summary>
        [SerializeField] private string name;
        [SerializeField] private int achievement_id;
        [SerializeField] private int lv;
        [SerializeField] private int user_id;
        [SerializeField] private int score;
        [SerializeField] private int rank;

        public int Score
        {
            get { return score; }
        }
        public int UserID
        {
            get { return user_id; }
        }

        public string Name
        {
            get { return name; }
        }

        public string AchievementName
        {
            // The name is looked up on every read through the achievement master by id and is not
            // stored here.
            get { return Master.Achievement.Instance.GetAchievement(achievement_id).Name; }
        }

        public int AchievementID
        {
            get { return achievement_id; }
        }

        public int Lv
        {
            get { return lv; }
        }

        public int Rank
        {
            get { return rank; }
        }
    }
}
