// Stand-in for the game's server user database: per-user state kept in memory, and its JSON shapes (the src User* classes' field names).
using System.Security.Cryptography;
using System.Text.Json.Nodes;

public sealed class User
{
    public int Id;
    public string Uuid, AuthToken, GameToken;
    public string Name = "";
    public int Lv = 1, TotalExp, UserAttack, AchievementId = 1, ShikigamiId = 1, BowId = 1, DressType = 2, TotalKillCount;
    public readonly SortedDictionary<int, int> StageScores = new();   // unlocked stage -> best score
    public readonly HashSet<int> ClearedStages = new();
    public readonly SortedSet<int> Achievements = new(), Bows = new(), Shikigami = new();
    public readonly List<int> Novels = new();
    public readonly SortedDictionary<int, int> Dictionary = new();    // enemy id -> pop_times (kills)
    public readonly List<int> PendingAchievements = new(), PendingStages = new(), PendingEnemies = new(),
        PendingShikigami = new(), PendingBows = new();

    public bool HasPending => PendingAchievements.Count + PendingStages.Count + PendingEnemies.Count
        + PendingShikigami.Count + PendingBows.Count > 0;

    public void ClearPending()
    {
        PendingAchievements.Clear(); PendingStages.Clear(); PendingEnemies.Clear();
        PendingShikigami.Clear(); PendingBows.Clear();
    }

    public JsonObject UserData() => new()
    {
        ["user_id"] = Id, ["name"] = Name, ["lv"] = Lv, ["total_exp"] = TotalExp, ["is_tutorial"] = false,
        ["user_attack"] = UserAttack, ["achievement_id"] = AchievementId, ["shikigami_id"] = ShikigamiId,
        ["bow_id"] = BowId, ["dress_type"] = DressType, ["total_kill_count"] = TotalKillCount,
    };

    public JsonObject UserStage()
    {
        var list = new JsonArray();
        foreach (var kv in StageScores) list.Add(new JsonObject { ["stage_id"] = kv.Key, ["score"] = kv.Value });
        return new JsonObject { ["_userStage"] = list };
    }

    public JsonObject UserReward() => new()
    {
        ["_rewardAchievementList"] = RewardList(PendingAchievements),
        ["_rewardStageList"] = RewardList(PendingStages),
        ["_rewardEnemyList"] = RewardList(PendingEnemies),
        ["_rewardShikigamiList"] = RewardList(PendingShikigami),
        ["_rewardBowList"] = RewardList(PendingBows),
    };

    public JsonObject UserNovel() => new() { ["_novelList"] = IdList(Novels, "novel_id") };

    public JsonObject UserDictionary()
    {
        var list = new JsonArray();
        foreach (var kv in Dictionary) list.Add(new JsonObject { ["enemy_id"] = kv.Key, ["pop_times"] = kv.Value });
        return new JsonObject { ["_userEnemyDictionary"] = list };
    }

    public JsonObject UserAchievement() => new() { ["_userAchievement"] = IdList(Achievements, "achievement_id") };
    public JsonObject UserBow() => new() { ["_userBow"] = IdList(Bows, "bow_id") };
    public JsonObject UserShikigami() => new() { ["_userShikigami"] = IdList(Shikigami, "shikigami_id") };

    static JsonArray RewardList(IEnumerable<int> ids) => IdList(ids, "reward_id");

    static JsonArray IdList(IEnumerable<int> ids, string key)
    {
        var list = new JsonArray();
        foreach (var id in ids) list.Add(new JsonObject { [key] = id });
        return list;
    }
}

public sealed class UserStore
{
    readonly Dictionary<string, User> byUuid = new();
    readonly Dictionary<string, User> byToken = new();
    int nextId = 1;

    public IEnumerable<User> All => byUuid.Values;

    public User FindByToken(string token) =>
        !string.IsNullOrEmpty(token) && byToken.TryGetValue(token, out var u) ? u : null;

    /// <summary>Finds or creates the user of this uuid and gives it a fresh auth_token (the previous one stops working).</summary>
    public User Login(string uuid, MasterData master)
    {
        if (!byUuid.TryGetValue(uuid, out var user))
        {
            user = NewUser(uuid, master);
            byUuid[uuid] = user;
        }
        if (user.AuthToken != null) byToken.Remove(user.AuthToken);
        user.AuthToken = NewToken(32);
        byToken[user.AuthToken] = user;
        return user;
    }

    User NewUser(string uuid, MasterData master)
    {
        var s = master.Start;
        var u = new User
        {
            Id = nextId++, Uuid = uuid,
            Name = s["name"]?.GetValue<string>() ?? "",
            AchievementId = Int(s, "achievement_id", 1), ShikigamiId = Int(s, "shikigami_id", 1),
            BowId = Int(s, "bow_id", 1), DressType = Int(s, "dress_type", 2),
        };
        var lv = master.Level(Int(s, "lv", 1)) ?? master.LevelFor(0);
        u.Lv = lv.Lv; u.TotalExp = lv.TotalExp; u.UserAttack = lv.UserAttack;
        foreach (var id in Ints(s, "stages", 1)) u.StageScores[id] = 0;
        foreach (var id in Ints(s, "achievements", 1)) u.Achievements.Add(id);
        foreach (var id in Ints(s, "bows", 1)) u.Bows.Add(id);
        foreach (var id in Ints(s, "shikigami", 1)) u.Shikigami.Add(id);
        foreach (var id in Ints(s, "novels", 0)) u.Novels.Add(id);
        return u;
    }

    static int Int(JsonObject o, string key, int def) => o[key] is JsonValue v ? (int)v.GetValue<double>() : def;

    static IEnumerable<int> Ints(JsonObject o, string key, int def)
    {
        if (o[key] is JsonArray a)
        {
            foreach (var v in a) yield return (int)v.GetValue<double>();
        }
        else if (def > 0) yield return def;
    }

    public static string NewToken(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
}
