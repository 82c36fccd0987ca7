/*
 * Keeps the enemy multiplier table for each difficulty as a serialized list of rows on a
 * SavableSingletonBase singleton, and looks a row up by its difficulty value with a linear search.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Master
{
    /// <summary>
    /// 難易度ごとの敵の倍率マスタ
    /// </summary>
    [Serializable]
    public class WaveDifficulty : SavableSingletonBase<WaveDifficulty>
    {
        [SerializeField] private List<WaveDifficultyInfo> _waveDifficultyList = new List<WaveDifficultyInfo>();

        /// <summary>
        /// 難易度の倍率を取得（無ければ null）
        /// </summary>
        public WaveDifficultyInfo GetWaveDifficulty(int difficulty)
        {
            // List.Find returns the first matching row, so with duplicate difficulty values later
            // rows are never returned; with no match it returns null.
            return _waveDifficultyList.Find(info => info.Difficulty == difficulty);
        }
    }

    /// <summary>
    /// 難易度マスタの1行
    /// </summary>
    [Serializable]
    public class WaveDifficultyInfo
    {
        [SerializeField] private int difficulty;
        [SerializeField] private float life_rate;
        [SerializeField] private float exp_rate;
        [SerializeField] private float speed_rate;

        public int Difficulty { get { return difficulty; } }
        public float LifeRate { get { return life_rate; } }
        public float ExpRate { get { return exp_rate; } }
        public float SpeedRate { get { return speed_rate; } }
    }
}
