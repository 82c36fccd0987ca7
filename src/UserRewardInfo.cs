/*
 * Record of one reward ID; StageInfo looks that ID up as a master stage on every access.
 */
using System;

using UnityEngine;

[Serializable]
public class UserRewardInfo
{
    [SerializeField]
    private int reward_id;

    public int RewardID
    {
        get { return reward_id; }
    }

    public Master.StageInfo StageInfo
    {
        get { return Master.Stage.Instance.GetStage(reward_id); }
    }
}
