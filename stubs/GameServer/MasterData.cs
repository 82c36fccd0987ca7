// Stand-in for the game's server master database: reads data/master.json (the tables sent by `master`) and data/rules.json.
using System.Text.Json.Nodes;

public sealed class StageRow { public int Id, Map, Difficulty; }
public sealed class EnemyRow { public int Id, Exp; }
public sealed class WaveRow { public int StageId, WaveId, WaveType; }
public sealed class WaveEnemyRow { public int WaveId, EnemyId, IsBoss; }
public sealed class LevelRow { public int Lv, TotalExp, UserAttack; }

public sealed class MasterData
{
    /// <summary>The `master` reply body: every table keyed as the client reads it, plus master_version.</summary>
    public JsonObject Tables;
    public JsonObject MasterVersion;
    public JsonObject ResourceVersion;

    public readonly SortedDictionary<int, StageRow> Stages = new();
    public readonly SortedDictionary<int, EnemyRow> Enemies = new();
    public readonly List<WaveRow> Waves = new();
    public readonly List<WaveEnemyRow> WaveEnemies = new();
    public readonly Dictionary<int, float> ExpRates = new();
    public readonly List<LevelRow> Levels = new();
    public readonly SortedSet<int> AchievementIds = new(), BowIds = new(), ShikigamiIds = new(), NovelIds = new();

    // rules.json
    public readonly List<string> NgWords = new();
    public JsonObject Start;

    public int EnemyCount => Enemies.Count;
    public int MaxLv => Levels.Count == 0 ? 1 : Levels[^1].Lv;

    public static MasterData Load(string dataDir)
    {
        var m = new MasterData();
        var root = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "master.json"))).AsObject();
        m.ResourceVersion = root["resource_version"]?.DeepClone().AsObject() ?? new JsonObject { ["all_version"] = 1 };
        root.Remove("resource_version");
        m.MasterVersion = root["master_version"]?.DeepClone().AsObject() ?? new JsonObject { ["all_version"] = 1 };
        m.Tables = root;

        foreach (var r in Rows(root, "Stage", "_stageList"))
            m.Stages[I(r, "stage_id")] = new StageRow { Id = I(r, "stage_id"), Map = I(r, "map_type"), Difficulty = I(r, "difficulty") };
        foreach (var r in Rows(root, "Enemy", "_enemyList"))
            m.Enemies[I(r, "enemy_id")] = new EnemyRow { Id = I(r, "enemy_id"), Exp = I(r, "exp") };
        foreach (var r in Rows(root, "Wave", "_waveList"))
            m.Waves.Add(new WaveRow { StageId = I(r, "stage_id"), WaveId = I(r, "wave_id"), WaveType = I(r, "wave_type") });
        foreach (var r in Rows(root, "Wave_Enemy", "_waveEnemyList"))
            m.WaveEnemies.Add(new WaveEnemyRow { WaveId = I(r, "wave_id"), EnemyId = I(r, "enemy_id"), IsBoss = I(r, "is_boss") });
        foreach (var r in Rows(root, "Wave_Difficulty", "_waveDifficultyList"))
            m.ExpRates[I(r, "difficulty")] = (float)r["exp_rate"].GetValue<double>();
        foreach (var r in Rows(root, "Player_Lv", "_playerLvList"))
            m.Levels.Add(new LevelRow { Lv = I(r, "lv"), TotalExp = I(r, "total_exp"), UserAttack = I(r, "user_attack") });
        m.Levels.Sort((a, b) => a.Lv.CompareTo(b.Lv));
        foreach (var r in Rows(root, "Achievement", "_achievementList")) m.AchievementIds.Add(I(r, "achievement_id"));
        foreach (var r in Rows(root, "Bow", "_bowList")) m.BowIds.Add(I(r, "bow_id"));
        foreach (var r in Rows(root, "Shikigami", "_shikigamiList")) m.ShikigamiIds.Add(I(r, "shikigami_id"));
        foreach (var r in Rows(root, "Novel", "_novelList")) m.NovelIds.Add(I(r, "novel_id"));

        var rulesPath = Path.Combine(dataDir, "rules.json");
        var rules = File.Exists(rulesPath) ? JsonNode.Parse(File.ReadAllText(rulesPath)).AsObject() : new JsonObject();
        if (rules["ng_words"] is JsonArray ng)
            foreach (var w in ng) m.NgWords.Add(w.GetValue<string>());
        m.Start = rules["start"] as JsonObject ?? new JsonObject();
        return m;
    }

    static IEnumerable<JsonObject> Rows(JsonObject root, string table, string list)
    {
        if (root[table]?[list] is JsonArray a)
            foreach (var r in a) yield return r.AsObject();
    }

    static int I(JsonObject r, string key) => r[key] is JsonValue v ? (int)v.GetValue<double>() : 0;

    public StageRow StageAt(int map, int difficulty)
    {
        foreach (var s in Stages.Values)
            if (s.Map == map && s.Difficulty == difficulty) return s;
        return null;
    }

    public float ExpRate(int difficulty) => ExpRates.TryGetValue(difficulty, out var r) ? r : 1f;

    public LevelRow LevelFor(int totalExp)
    {
        var best = Levels.Count > 0 ? Levels[0] : new LevelRow { Lv = 1, TotalExp = 0, UserAttack = 10 };
        foreach (var l in Levels)
            if (l.TotalExp <= totalExp) best = l;
        return best;
    }

    public LevelRow Level(int lv)
    {
        foreach (var l in Levels)
            if (l.Lv == lv) return l;
        return null;
    }
}
