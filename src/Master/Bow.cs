/*
 * Holds the bow master rows. It looks bows up by ID through a dictionary built once on first use
 * and lists their names in master order. Unknown IDs return null rather than throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Master
{
    /// <summary>
    /// 弓マスタ
    /// </summary>
    [Serializable]
    public class Bow : SavableSingletonBase<Bow>
    {
        [SerializeField] private List<BowInfo> _bowList = new List<BowInfo>();

        /// <summary>
        /// Filled lazily by BowDictionary and never rebuilt, so it reflects the list as it was on
        /// first access.
        /// </summary>
        private Dictionary<int, BowInfo> _bowDictionary;

        /// <summary>
        /// 弓ID をキーにした一覧（マスタの並び順）
        /// </summary>
        public Dictionary<int, BowInfo> BowDictionary
        {
            get
            {
                if (_bowDictionary == null)
                {
                    _bowDictionary = new Dictionary<int, BowInfo>();
                    foreach (var info in _bowList)
                    {
                        // A repeated bow ID overwrites the earlier entry instead of throwing.
                        _bowDictionary[info.ID] = info;
                    }
                }
                return _bowDictionary;
            }
        }

        /// <summary>
        /// 弓を取得（無ければ null）
        /// </summary>
        public BowInfo GetBow(int id)
        {
            BowInfo info;
            return BowDictionary.TryGetValue(id, out info) ? info : null;
        }

        /// <summary>
        /// 弓名の一覧（マスタの並び順）
        /// </summary>
        public List<string> GetBowNames()
        {
            // Builds a new list on every call, with one entry per row in list order.
            return _bowList.ConvertAll(info => info.Name);
        }
    }

    /// <summary>
    /// 弓マスタの1行
    /// </summary>
    [Serializable]
    public class BowInfo
    {
        /// <summary>
        /// Serialized private fields per row, exposed through read-only properties; BowType stays a
        /// raw int and is not converted to an enum here.
        /// </summary>
        [SerializeField] private int bow_id;
        [SerializeField] private string name;
        [SerializeField] private string profile;
        [SerializeField] private int bow_type;
        [SerializeField] private bool is_hint;
        [SerializeField] private float attack_rate;
        [SerializeField] private float charge_time;

        public int ID { get { return bow_id; } }
        public string Name { get { return name; } }
        public string Profile { get { return profile; } }
        /// <summary>
        /// 弓の種類（BowType の値。画像 Prefabs/CustomBow/BowImages_{BowType}）
        /// </summary>
        public int BowType { get { return bow_type; } }
        public bool IsHint { get { return is_hint; } }
        /// <summary>
        /// 攻撃力倍率
        /// </summary>
        public float AttackRate { get { return attack_rate; } }
    }
}
