/*
 * Read-only record of one read novel's ID, from the serialized novel_id.
 */
using System;

using UnityEngine;

[System.Serializable]
public class UserNovelInfo
{
    [SerializeField]
    private int novel_id;

    public int NovelID
    {
        get { return novel_id; }
    }
}
