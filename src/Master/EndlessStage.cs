/*
 * Holds the endless-mode settings, of which only the first row is used. The values say which
 * stage's waves are drawn, how many are eligible at the start, and how the eligible range and the
 * strength rate grow after a set number of waves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Master
{
    /// <summary>
    /// エンドレスモード用ステージマスタ
    /// </summary>
    [Serializable]
    public class EndlessStage : SavableSingletonBase<EndlessStage>
    {
        [SerializeField] private List<EndlessStageInfo> _endlessStageList = new List<EndlessStageInfo>();

        /// <summary>
        /// エンドレスモードのステージ（1行のみ。無ければ null）
        /// </summary>
        public EndlessStageInfo GetStage()
        {
            // Any rows after the first are ignored, and an empty list returns null, so callers
            // must check the result.
            return _endlessStageList.Count > 0 ? _endlessStageList[0] : null;
        }
    }

    /// <summary>
    /// エンドレスモード用ステージマスタの1行
    /// </summary>
    [Serializable]
    public class EndlessStageInfo
    {
        [SerializeField] private int stage_id;
        [SerializeField] private int range;
        [SerializeField] private int up_interval;
        [SerializeField] private int range_value;
        /// <summary>
        /// The increment and the cap are exposed as stored; no clamping of one against the other
        /// happens in this class.
        /// </summary>
        [SerializeField] private float power_rate_value;
        [SerializeField] private float max_power_rate;

        /// <summary>
        /// ウィーブを抽選するステージ
        /// </summary>
        public int StageID { get { return stage_id; } }
        /// <summary>
        /// 開始時に抽選対象にするウィーブ数
        /// </summary>
        public int Range { get { return range; } }
        /// <summary>
        /// 強くなるまでのウィーブ出現数
        /// </summary>
        public int UpInterval { get { return up_interval; } }
        /// <summary>
        /// 強くなるときに抽選対象に加えるウィーブ数
        /// </summary>
        public int RangeValue { get { return range_value; } }
        /// <summary>
        /// 強くなるときに加える強さ倍率
        /// </summary>
        public float PowerRateValue { get { return power_rate_value; } }
        public float MaxPowerRate { get { return max_power_rate; } }
    }
}
