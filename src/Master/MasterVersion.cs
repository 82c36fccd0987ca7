/*
 * Stores the single version number of the locally held master data, exposed read-only through
 * AllVersion.
 */
using System;
using UnityEngine;

namespace Master
{
    /// <summary>
    /// 手元のマスタのバージョン（リクエストごとにサーバーへ送る）
    /// </summary>
    [Serializable]
    public class MasterVersion : SavableSingletonBase<MasterVersion>
    {
        [SerializeField] private int all_version;

        public int AllVersion { get { return all_version; } }
    }
}
