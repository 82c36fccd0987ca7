/*
 * Holds the shikigami master rows. It looks one up by ID through a linear scan of the list and
 * lists the names in master order. Each row carries effect values whose use depends on
 * ShikigamiType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Master
{
    /// <summary>
    /// 式神マスタ
    /// </summary>
    [Serializable]
    public class Shikigami : SavableSingletonBase<Shikigami>
    {
        [SerializeField] private List<ShikigamiInfo> _shikigamiList = new List<ShikigamiInfo>();

        /// <summary>
        /// 式神を取得（無ければ null）
        /// </summary>
        public ShikigamiInfo GetShikigami(int id)
        {
            // Scans the list on every call; the first row with that ID wins, and null means no
            // match.
            return _shikigamiList.Find(info => info.ID == id);
        }

        /// <summary>
        /// 式神名の一覧（マスタの並び順）
        /// </summary>
        public List<string> GetShikigamiNames()
        {
            // Builds a new list on every call, with one name per row in list order.
            return _shikigamiList.ConvertAll(info => info.Name);
        }
    }

    /// <summary>
    /// 式神マスタの1行
    /// </summary>
    [Serializable]
    public class ShikigamiInfo
    {
        [SerializeField] private int shikigami_id;
        [SerializeField] private string name;
        [SerializeField] private string profile;
        /// <summary>
        /// Stored as a raw int; this class does not check that it is one of the listed types.
        /// </summary>
        [SerializeField] private int shikigami_type;
        [SerializeField] private float effect_rate;
        /// <summary>
        /// For some types this is a format string, so its placeholders must agree with what the
        /// caller fills in, such as EffectRate.
        /// </summary>
        [SerializeField] private string effect_profile;
        [SerializeField] private float effect_time;
        [SerializeField] private int effect_count;
        [SerializeField] private float charge_rate;
        [SerializeField] private float recast_time;

        public int ID { get { return shikigami_id; } }
        public string Name { get { return name; } }
        public string Profile { get { return profile; } }
        /// <summary>
        /// ShikigamiType の値（1:狐 2:鯉 3:虎）
        /// </summary>
        public int ShikigamiType { get { return shikigami_type; } }
        /// <summary>
        /// Effect values are exposed as stored, with no units or clamping applied here.
        /// </summary>
        public float EffectRate { get { return effect_rate; } }
        /// <summary>
        /// 効果の説明（狐は EffectRate を埋め込む書式）
        /// </summary>
        public string EffectProfile { get { return effect_profile; } }
        public float EffectTime { get { return effect_time; } }
        public int EffectCount { get { return effect_count; } }
        public float ChargeRate { get { return charge_rate; } }
        public float RecastTime { get { return recast_time; } }
    }
}
