/*
 * Declares the serializable shapes of user data, whose field names serve as JSON keys for
 * JsonUtility. Only UserAuth is persisted on its own, through SavableSingletonBase, and it lands
 * in the "User" folder because its type sits in the global namespace.
 */
using System;
using UnityEngine;

[Serializable]
public class UserData
{
    /// <summary>
    /// Public fields are serialized by JsonUtility without SerializeField, unlike the private
    /// fields of the other classes here.
    /// </summary>
    public int user_id;
    public string name;
    public int lv;
    public int total_exp;
    public bool is_tutorial;
    public int user_attack;
    public int achievement_id;
    public int shikigami_id;
    public int bow_id;
    public int dress_type;
    public int total_kill_count;
}

[Serializable]
public class UserAuth : SavableSingletonBase<UserAuth>
{
    /// <summary>
    /// Exposed read-only and never set here, so its value comes only from loaded JSON.
    /// </summary>
    [SerializeField] private string uuid;

    public string Uuid
    {
        get { return uuid; }
    }
}

[Serializable]
public class UserAchievement
{
    /// <summary>
    /// JsonUtility cannot read a top-level JSON array, so each list arrives wrapped in an object
    /// whose key is this field name.
    /// </summary>
    [SerializeField] private System.Collections.Generic.List<UserAchievementInfo> _userAchievement;

    public System.Collections.Generic.List<UserAchievementInfo> UserAchievementList
    {
        get { return _userAchievement; }
    }
}

[Serializable]
public class UserAchievementInfo
{
    [SerializeField] private int achievement_id;

    public int AchievementID
    {
        get { return achievement_id; }
    }
}

[Serializable]
public class UserBow
{
    [SerializeField] private System.Collections.Generic.List<UserBowInfo> _userBow;

    public System.Collections.Generic.List<UserBowInfo> UserBowList
    {
        get { return _userBow; }
    }
}

[Serializable]
public class UserBowInfo
{
    [SerializeField] private int bow_id;

    public int BowID
    {
        get { return bow_id; }
    }
}

[Serializable]
public class UserShikigami
{
    [SerializeField] private System.Collections.Generic.List<UserShikigamiInfo> _userShikigami;

    public System.Collections.Generic.List<UserShikigamiInfo> UserShikigamiList
    {
        get { return _userShikigami; }
    }
}

[Serializable]
public class UserShikigamiInfo
{
    [SerializeField] private int shikigami_id;

    public int ShikigamiID
    {
        get { return shikigami_id; }
    }
}
