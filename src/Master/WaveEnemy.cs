/*
 * Keeps the enemy placement table for all waves as serialized rows on a SavableSingletonBase
 * singleton; GetWaveEnemy picks out the rows of one wave, and each row gives the enemy ID, the
 * boss flag, the spawn position, speed and attack speed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Master
{
    /// <summary>
    /// ウィーブごとの敵配置マスタ
    /// </summary>
    [Serializable]
    public class WaveEnemy : SavableSingletonBase<WaveEnemy>
    {
        [SerializeField] private List<WaveEnemyInfo> _waveEnemyList = new List<WaveEnemyInfo>();

        /// <summary>
        /// ウィーブに配置する敵（マスタの並び順）
        /// </summary>
        public List<WaveEnemyInfo> GetWaveEnemy(int waveId)
        {
            // FindAll builds a new list on every call, keeps the table order, and gives an empty
            // list rather than null when no row has this wave ID.
            return _waveEnemyList.FindAll(info => info.WaveId == waveId);
        }
    }

    /// <summary>
    /// 敵配置マスタの1行
    /// </summary>
    [Serializable]
    public class WaveEnemyInfo
    {
        [SerializeField] private int wave_id;
        [SerializeField] private int enemy_id;
        [SerializeField] private int is_boss;
        [SerializeField] private float position_x;
        [SerializeField] private float position_y;
        [SerializeField] private float speed;
        [SerializeField] private int attack_speed;

        public int WaveId { get { return wave_id; } }
        /// <summary>
        /// 敵ID（ボスの行ではボスマスタのキー）
        /// </summary>
        public int EnemyId { get { return enemy_id; } }
        /// <summary>
        /// Boss.BossType.BOSS_APPEARANCE ならボス
        /// </summary>
        public int isBoss { get { return is_boss; } }
        public float PositionX { get { return position_x; } }
        public float PositionY { get { return position_y; } }
        public float Speed { get { return speed; } }
        public int AttackSpeed { get { return attack_speed; } }
    }
}
