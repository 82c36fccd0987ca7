/*
 * Holds the IDs of novels the user has read and answers whether a given novel is among them by a
 * linear scan of the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UserNovel
{
    [SerializeField]
    private List<UserNovelInfo> _novelList;

    public List<UserNovelInfo> NovelList
    {
        get
        {
            return _novelList;
        }
    }

    public bool CheckAlreadyReadNovel(Master.Novel.NovelID novelId)
    {
        return CheckAlreadyReadNovel((int)novelId);
    }

    public bool CheckAlreadyReadNovel(int novelId)
    {
        for(int i = 0; i < _novelList.Count; i++)
        {
            if (_novelList[i].NovelID == novelId)
            {
                return true;
            }
            continue;
        }
        return false;
    }

    /// <summary>
    /// Runs action only for an unread novel; a call with just an int resolves to the bool overload,
    /// since C# prefers the candidate without an optional parameter.
    /// </summary>
    public void CheckAlreadyReadNovel(int novelId, System.Action action = null)
    {
        if (!CheckAlreadyReadNovel(novelId))
        {
           action?.Invoke();
        }
    }
}
