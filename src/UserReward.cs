/*
 * Stores the user's reward records in five serialized lists, one each for achievements, stages,
 * enemies, shikigami and bows. Each property returns the field's own list, so callers that add or
 * remove entries change the stored data.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class UserReward
{
    [SerializeField]
    private List<UserRewardInfo> _rewardAchievementList;

    /// <summary>
    /// Entries in this list can be resolved to master stages through UserRewardInfo.StageInfo.
    /// </summary>
    [SerializeField]
    private List<UserRewardInfo> _rewardStageList;

    [SerializeField]
    private List<UserRewardInfo> _rewardEnemyList;

    [SerializeField]
    private List<UserRewardInfo> _rewardShikigamiList;

    [SerializeField]
    private List<UserRewardInfo> _rewardBowList;

    public List<UserRewardInfo> RewardAchievementList
    {
        get { return _rewardAchievementList; }
    }

    public List<UserRewardInfo> RewardStageList
    {
        get { return _rewardStageList; }
    }

    public List<UserRewardInfo> RewardEnemyList
    {
        get { return _rewardEnemyList; }
    }

    public List<UserRewardInfo> RewardShikigamiList
    {
        get { return _rewardShikigamiList; }
    }

    public List<UserRewardInfo> RewardBowList
    {
        get { return _rewardBowList; }
    }
}
