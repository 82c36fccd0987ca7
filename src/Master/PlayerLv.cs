/*
 * Holds the player rank table. It looks up one rank's row by linear search and reports the highest
 * rank present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Master
{
    /// <summary>
    /// プレイヤーランクマスタ
    /// </summary>
    [Serializable]
    public class PlayerLv : SavableSingletonBase<PlayerLv>
    {
        [SerializeField] private List<PlayerLvInfo> _playerLvList = new List<PlayerLvInfo>();

        /// <summary>
        /// ランクの情報を取得（無ければ null）
        /// </summary>
        public PlayerLvInfo GetPlayerLv(int lv)
        {
            // If levels repeat, the first row with that level wins.
            return _playerLvList.Find(info => info.Lv == lv);
        }

        /// <summary>
        /// 最大ランク
        /// </summary>
        public int GetMaxRank()
        {
            // Starting from 0 means an empty table returns 0 and negative levels never count;
            // ranks 1, 5 and 3 give 5.
            var max = 0;
            foreach (var info in _playerLvList)
            {
                max = Mathf.Max(max, info.Lv);
            }
            return max;
        }
    }

    /// <summary>
    /// プレイヤーランクマスタの1行
    /// </summary>
    [Serializable]
    public class PlayerLvInfo
    {
        [SerializeField] private int lv;
        [SerializeField] private int total_exp;
        /// <summary>
        /// Attack is read per rank from this row, with no interpolation between ranks in this
        /// class.
        /// </summary>
        [SerializeField] private int user_attack;

        public int Lv { get { return lv; } }
        /// <summary>
        /// このランクになるのに必要な累計経験値
        /// </summary>
        public int TotalExp { get { return total_exp; } }
        /// <summary>
        /// このランクの攻撃力
        /// </summary>
        public int UserAttack { get { return user_attack; } }
    }
}
