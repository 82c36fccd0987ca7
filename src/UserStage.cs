/*
 * Keeps the user's stage records and derives per-map views from them through the master stage
 * table: the last-listed stage per map type, the stages of one map, a map type to difficulty
 * table, stage scores and an opened-stage check.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class UserStage
{
    [SerializeField]
    private List<UserStageInfo> _userStage;

    private Dictionary<int, int> _userStageDifficulty;

    public List<UserStageInfo> UserStageList
    {
        get { return _userStage; }
    }

    public List<UserStageInfo> UserMapList
    {
        get
        {
            List<UserStageInfo> result = new List<UserStageInfo>();

            // Keeps one entry per MapType, the last in list order; for example stages 1 and 2 on
            // map A and stage 3 on map B give [2, 3].
            for (int i = 0; i < _userStage.Count; i++)
            {
                var stage = Master.Stage.Instance.GetStage(_userStage[i].ID);

                for (int j = 0; j < result.Count; j++)
                {
                    var info = Master.Stage.Instance.GetStage(result[j].ID);

                    if (info.MapType == stage.MapType)
                    {
                        // Result holds at most one entry per MapType, so the index skipped after
                        // Remove cannot hold a second match.
                        result.Remove(result[j]);
                        continue;
                    }
                }
                result.Add(_userStage[i]);
                continue;
            }

            result.Sort((a, b) => a.ID - b.ID);
            return result;
        }
    }

    public List<Master.StageInfo> GetUserMapStageInfoList(int mapType)
    {
        List<Master.StageInfo> result = new List<Master.StageInfo>();

        for (int i = 0; i < _userStage.Count; i++)
        {
            var stage = Master.Stage.Instance.GetStage(_userStage[i].ID);

            if (mapType == stage.MapType)
            {
                result.Add(stage);
            }
        }
        return result;
    }

    public void setUserStageDictionary()
    {
        // Rebuilt from scratch on each call; a later entry with the same MapType overwrites the
        // earlier difficulty.
        _userStageDifficulty = new Dictionary<int, int>();

        foreach (var info in _userStage)
        {
               var key = Master.Stage.Instance.GetStage(info.ID).MapType;
               var value = Master.Stage.Instance.GetStage(info.ID).Difficulty;

            if (_userStageDifficulty.ContainsKey(key))
            {
                _userStageDifficulty[key] = value;
            }
            else
            {
                _userStageDifficulty.Add(key, value);
            }
        }
    }

    public Dictionary<int, int> UserStageDictionary 
    {
        get {
            // Each read rebuilds the dictionary from the current list.
            setUserStageDictionary();
            return _userStageDifficulty;
        }
    }

    public int GetUserStageScore(int stageId)
    {
        int result = 0;

        // Scans the whole list, so the last matching entry's score wins; the result is 0 when the
        // stage is absent.
        foreach (var data in _userStage)
        {
            if (data.ID == stageId)
            {
                result = data.Score;
            }
        }
        return result;
    }

    public bool CheckOpenningStage(int stageId)
    {
        for (int i = 0; i < _userStage.Count; i++)
        {
            if (_userStage[i].ID == stageId)
            {
                return true;
            }
            continue;
        }
        return false;
    }
}
