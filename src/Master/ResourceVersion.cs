/*
 * Stores the single version number of the locally held resources, exposed read-only through
 * AllVersion.
 */
using System;
using UnityEngine;

namespace Master
{
    /// <summary>
    /// 手元のリソースのバージョン（リクエストごとにサーバーへ送る）
    /// </summary>
    [Serializable]
    public class ResourceVersion : SavableSingletonBase<ResourceVersion>
    {
        [SerializeField] private int all_version;

        public int AllVersion { get { return all_version; } }
    }
}
