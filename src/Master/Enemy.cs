/*
 * Holds every enemy row, bosses included, and answers lookups by ID, the count and the names.
 * EnemyInfo can also be copied with life and experience scaled, which applies difficulty and
 * endless strength without altering the master rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Master
{
    /// <summary>
    /// 敵マスタ（ボスも含む）
    /// </summary>
    [Serializable]
    public class Enemy : SavableSingletonBase<Enemy>
    {
        [SerializeField] private List<EnemyInfo> _enemyList = new List<EnemyInfo>();

        /// <summary>
        /// Built on the first GetEnemy call and then reused. Later changes to the list are not
        /// reflected, and a duplicate ID keeps the last row.
        /// </summary>
        private Dictionary<int, EnemyInfo> _enemyDictionary;

        /// <summary>
        /// 全ての敵（マスタの並び順）
        /// </summary>
        public List<EnemyInfo> GetEnemyList
        {
            // Returns the serialized list itself rather than a copy, so changes made through it
            // alter the master data.
            get { return _enemyList; }
        }

        /// <summary>
        /// 敵を取得（無ければ null）
        /// </summary>
        public EnemyInfo GetEnemy(int id)
        {
            if (_enemyDictionary == null)
            {
                _enemyDictionary = new Dictionary<int, EnemyInfo>();
                foreach (var info in _enemyList)
                {
                    _enemyDictionary[info.ID] = info;
                }
            }
            EnemyInfo result;
            return _enemyDictionary.TryGetValue(id, out result) ? result : null;
        }

        /// <summary>
        /// 敵の種類数
        /// </summary>
        public int GetEnemyCount()
        {
            return _enemyList.Count;
        }

        /// <summary>
        /// 敵名の一覧（マスタの並び順）
        /// </summary>
        public List<string> GetEnemyNames()
        {
            return _enemyList.ConvertAll(info => info.Name);
        }
    }

    /// <summary>
    /// 敵マスタの1行
    /// </summary>
    [Serializable]
    public class EnemyInfo
    {
        [SerializeField] private int enemy_id;
        [SerializeField] private string name;
        [SerializeField] private string profile;
        [SerializeField] private int life;
        [SerializeField] private int exp;
        [SerializeField] private int appearance_type;
        [SerializeField] private int enemy_type;
        [SerializeField] private int move_direction;
        [SerializeField] private bool is_rare;

        /// <summary>
        /// Needed because declaring the copy constructor removes the implicit parameterless one.
        /// </summary>
        public EnemyInfo()
        {
        }

        /// <summary>
        /// 難易度に合わせて変化させた複製
        /// </summary>
        /// <param name="info">元の敵データ</param>
        /// <param name="lifeRate">難易度の体力倍率</param>
        /// <param name="expRate">難易度の経験値倍率</param>
        /// <param name="powerRate">エンドレスモード用の敵命倍率（通常は 1）</param>
        public EnemyInfo(EnemyInfo info, float lifeRate, float expRate, float powerRate)
        {
            // Every field other than life and experience is copied unchanged from the source row.
            enemy_id = info.enemy_id;
            name = info.name;
            profile = info.profile;
            // Multiplies and then truncates toward zero. Life 100 with lifeRate 1.5 and powerRate
            // 1.2 gives 180, and life 10 at rate 0.75 gives 7 (from 7.5).
            life = (int)(info.life * lifeRate * powerRate);
            // Experience ignores powerRate, so endless strength affects only life; exp 7 at rate
            // 0.5 becomes 3.
            exp = (int)(info.exp * expRate);
            appearance_type = info.appearance_type;
            enemy_type = info.enemy_type;
            move_direction = info.move_direction;
            is_rare = info.is_rare;
        }

        public int ID { get { return enemy_id; } }
        public string Name { get { return name; } }
        public string Profile { get { return profile; } }
        public int Life { get { return life; } }
        public int Exp { get { return exp; } }
        /// <summary>
        /// 登場タイプ（EnemyStatus.AppearanceType の値）
        /// </summary>
        public int appearanceType { get { return appearance_type; } }
        /// <summary>
        /// 敵タイプ（EnemyStatus.EnemyType の値）
        /// </summary>
        public int EnemyType { get { return enemy_type; } }
        /// <summary>
        /// 移動方向（EnemyStatus.MoveDirection の値）
        /// </summary>
        public int MoveDirection { get { return move_direction; } }
    }
}
