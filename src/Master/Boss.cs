/*
 * Holds boss behaviour rows keyed by enemy ID. It answers per-enemy lookups and gives the smallest
 * boss enemy ID. Each lookup scans the serialized list, so when IDs repeat, the first matching row
 * wins and null means no match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Master
{
    /// <summary>
    /// ボスマスタ（敵ID をキーに、敵マスタの行に追加する行動データ）
    /// </summary>
    [Serializable]
    public class Boss : SavableSingletonBase<Boss>
    {
        [SerializeField] private List<BossInfo> _bossList = new List<BossInfo>();

        /// <summary>
        /// ボスを取得（無ければ null）
        /// </summary>
        public BossInfo GetBoss(int enemyId)
        {
            return _bossList.Find(info => info.EnemyID == enemyId);
        }

        /// <summary>
        /// ボスの中で一番小さい敵ID（ボス用Pool の添字の基準）
        /// </summary>
        public int GetBossTableMinEnemyId()
        {
            // Starts at int.MaxValue so that any real ID replaces it; for enemy IDs 105 and 101
            // the loop yields 101.
            var min = int.MaxValue;
            foreach (var info in _bossList)
            {
                min = Mathf.Min(min, info.EnemyID);
            }
            // An empty list would leave int.MaxValue as the result, so 0 is returned instead.
            return _bossList.Count == 0 ? 0 : min;
        }
    }

    /// <summary>
    /// ボスマスタの1行
    /// </summary>
    [Serializable]
    public class BossInfo
    {
        /// <summary>
        /// Serialized private fields hold one row's values, and the properties below expose them
        /// read-only with no unit conversion or range checks.
        /// </summary>
        [SerializeField] private int enemy_id;
        [SerializeField] private int flinch_damage;
        [SerializeField] private int flinch_count;
        [SerializeField] private int throw_number;
        [SerializeField] private float invincible_time;
        [SerializeField] private float transition_charge_time;
        [SerializeField] private float attack_time;
        [SerializeField] private float charge_time;
        [SerializeField] private float attack_interval;
        /// <summary>
        /// Four generic values whose meaning depends on the boss that reads them; this class does
        /// not interpret them.
        /// </summary>
        [SerializeField] private float general_param_01;
        [SerializeField] private float general_param_02;
        [SerializeField] private float general_param_03;
        [SerializeField] private float general_param_04;

        public int EnemyID { get { return enemy_id; } }
        /// <summary>
        /// 溜め中にこれを超えるダメージで怯む
        /// </summary>
        public int FlinchDamage { get { return flinch_damage; } }
        /// <summary>
        /// 弱点にこの回数当たると怯む
        /// </summary>
        public int FlinchCount { get { return flinch_count; } }
        /// <summary>
        /// The count and the float timings are returned exactly as stored, with no scaling applied
        /// here.
        /// </summary>
        public int ThrowNumber { get { return throw_number; } }
        public float InvincibleTime { get { return invincible_time; } }
        /// <summary>
        /// 溜めに移るまでの時間
        /// </summary>
        public float TransitionChageTime { get { return transition_charge_time; } }
        public float AttackTime { get { return attack_time; } }
        public float ChargeTime { get { return charge_time; } }
        public float AttackInterval { get { return attack_interval; } }
        /// <summary>
        /// ボスごとの汎用パラメータ
        /// </summary>
        public float GeneralParam01 { get { return general_param_01; } }
        public float GeneralParam02 { get { return general_param_02; } }
        public float GeneralParam03 { get { return general_param_03; } }
        public float GeneralParam04 { get { return general_param_04; } }
    }
}
