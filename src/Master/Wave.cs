/*
 * Holds wave rows per stage. It returns a stage's waves in master order, their count, or one
 * randomly drawn wave for endless mode. Every query refilters the whole list, so the from and
 * range limits apply to that filtered order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Master
{
    /// <summary>
    /// ウィーブマスタ（ステージごとの出現順）
    /// </summary>
    [Serializable]
    public class Wave : SavableSingletonBase<Wave>
    {
        [SerializeField] private List<WaveInfo> _waveList = new List<WaveInfo>();

        /// <summary>
        /// ステージに登録されたウィーブ（マスタの並び順）
        /// </summary>
        public List<WaveInfo> GetWave(int stageId)
        {
            return _waveList.FindAll(info => info.StageID == stageId);
        }

        /// <summary>
        /// エンドレスモード用の抽選
        /// ステージに登録されたウィーブの from 番目から range 番目の手前までから1つ選ぶ。
        /// ランダム出現のウィーブ（WaveType 2）は出現率で外れると null を返す（呼び出し側で引き直す）。
        /// </summary>
        public WaveInfo GetWave(int stageId, int from, int range)
        {
            var waves = GetWave(stageId);
            // Clamps the upper bound to the waves that exist; range 5 with 3 waves gives to = 3.
            var to = Mathf.Min(range, waves.Count);
            if (from < 0)
            {
                from = 0;
            }
            // Covers an empty stage or a from value past the end, where Random.Range would
            // otherwise get an empty span.
            if (from >= to)
            {
                return null;
            }

            // Integer Random.Range excludes its maximum, so from 1 and to 3 picks index 1 or 2.
            var info = waves[UnityEngine.Random.Range(from, to)];
            // With AppearanceRate 0.3 the threshold is 30; of the draws 0 to 99, the 70 values at
            // or above 30 return null.
            if (info.WaveType == 2 && UnityEngine.Random.Range(0, 100) >= info.AppearanceRate * 100)
            {
                return null;
            }
            return info;
        }

        /// <summary>
        /// ステージに登録されたウィーブ数
        /// </summary>
        public int GetWaveNumber(int stageId)
        {
            // Builds the filtered list only to count it.
            return GetWave(stageId).Count;
        }
    }

    /// <summary>
    /// ウィーブマスタの1行
    /// </summary>
    [Serializable]
    public class WaveInfo
    {
        [SerializeField] private int stage_id;
        [SerializeField] private int wave_id;
        [SerializeField] private int wave_type;
        [SerializeField] private float appearance_rate;
        [SerializeField] private int appearance_time;

        public int StageID { get { return stage_id; } }
        /// <summary>
        /// StageManager.BOSS_STAGE_NUMBER より大きければボスウィーブ
        /// </summary>
        public int WaveId { get { return wave_id; } }
        /// <summary>
        /// 1:必ず出現 2:出現率で抽選
        /// </summary>
        public int WaveType { get { return wave_type; } }
        /// <summary>
        /// 出現率（0～1）
        /// </summary>
        public float AppearanceRate { get { return appearance_rate; } }
        /// <summary>
        /// 次のウィーブまでの秒数
        /// </summary>
        public int AppearanceTime { get { return appearance_time; } }
    }
}
