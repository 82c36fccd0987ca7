// Stand-in for the game's API server and its CDN: POST /<api path> with {"action":{..},"common":{}}, GET /cdn/<file>.
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public sealed class GameServer : IDisposable
{
    readonly HttpListener listener = new();
    readonly string cdnRoot;
    readonly MasterData master;
    readonly UserStore users = new();
    readonly object gate = new();

    static readonly JsonSerializerOptions JsonOut = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public GameServer(int port, string dataDir)
    {
        master = MasterData.Load(dataDir);
        cdnRoot = Path.GetFullPath(Path.Combine(dataDir, "cdn"));
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
    }

    public void Start()
    {
        listener.Start();
        Task.Run(AcceptLoop);
    }

    public void Dispose()
    {
        try { listener.Stop(); listener.Close(); } catch (Exception) { }
    }

    async Task AcceptLoop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); }
            catch (Exception) { break; }
            _ = Task.Run(() => Handle(ctx));
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        var path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/');
        string log;
        try
        {
            if (path.StartsWith("cdn/", StringComparison.Ordinal))
                log = ServeCdn(ctx, path.Substring(4)).ToString();
            else if (ctx.Request.HttpMethod != "POST")
                log = WriteJson(ctx, 405, Error(405, "POST で送ってください。"));
            else
            {
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                JsonObject reply;
                lock (gate) reply = Api(path, body);
                log = WriteJson(ctx, 200, reply);
            }
        }
        catch (Exception e)
        {
            log = "500 " + e.Message;
            try { WriteJson(ctx, 500, Error(500, "サーバーエラーが発生しました。")); } catch (Exception) { }
        }
        Console.WriteLine($"{ctx.Request.HttpMethod} /{path} {log}");
    }

    int ServeCdn(HttpListenerContext ctx, string rel)
    {
        var full = Path.GetFullPath(Path.Combine(cdnRoot, rel));
        var res = ctx.Response;
        if (!full.StartsWith(cdnRoot + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(full))
        {
            res.StatusCode = 404;
            res.Close();
            return 404;
        }
        var bytes = File.ReadAllBytes(full);
        res.StatusCode = 200;
        res.ContentType = full.EndsWith(".json") ? "application/json" : full.EndsWith(".txt") ? "text/plain; charset=utf-8" : "application/octet-stream";
        res.ContentLength64 = bytes.Length;
        res.OutputStream.Write(bytes, 0, bytes.Length);
        res.Close();
        return 200;
    }

    static string WriteJson(HttpListenerContext ctx, int status, JsonObject reply)
    {
        var bytes = Encoding.UTF8.GetBytes(reply.ToJsonString(JsonOut));
        var res = ctx.Response;
        res.StatusCode = status;
        res.ContentType = "application/json; charset=utf-8";
        res.ContentLength64 = bytes.Length;
        res.OutputStream.Write(bytes, 0, bytes.Length);
        res.Close();
        var code = reply["common"]?["code"]?.ToString() ?? status.ToString();
        return status == 200 ? code : "HTTP " + status;
    }

    static JsonObject Ok(JsonObject action) => new()
    {
        ["common"] = new JsonObject { ["code"] = 200, ["message"] = "OK" },
        ["action"] = action,
    };

    static JsonObject Error(int code, string message) => new()
    {
        ["common"] = new JsonObject { ["code"] = code, ["message"] = message },
        ["action"] = new JsonObject(),
    };

    /// <summary>Flags read by the client's update check: set where the request's versions differ from the server's.</summary>
    JsonObject Flags(JsonObject request, JsonObject reply)
    {
        reply["is_master_update"] = Int(request, "master_version", 0) != Int(master.MasterVersion, "all_version", 0);
        reply["is_resource_update"] = Int(request, "resource_version", 0) != Int(master.ResourceVersion, "all_version", 0);
        return reply;
    }

    JsonObject Api(string path, string body)
    {
        JsonObject action;
        try
        {
            action = (JsonNode.Parse(body) as JsonObject)?["action"] as JsonObject ?? new JsonObject();
        }
        catch (JsonException)
        {
            return Error(400, "リクエストの形式が正しくありません。");
        }

        if (path == "auth/login") return Login(action);

        var user = users.FindByToken(Str(action, "auth_token"));
        if (user == null) return Error(401, "認証に失敗しました。\nタイトルに戻ります。");
        if (path == "master") return Ok(master.Tables.DeepClone().AsObject());

        switch (path)
        {
            case "game/start":
                user.GameToken = UserStore.NewToken(16);
                return Ok(Flags(action, new JsonObject { ["game_token"] = user.GameToken, ["user_data"] = user.UserData() }));
            case "game/end": return GameEnd(user, action);
            case "custom/get":
                return Ok(Flags(action, new JsonObject
                {
                    ["user_achievement"] = user.UserAchievement(), ["user_bow"] = user.UserBow(), ["user_shikigami"] = user.UserShikigami(),
                }));
            case "custom/save": return CustomSave(user, action);
            case "dictionary/get": return Ok(Flags(action, new JsonObject { ["user_dictionary"] = user.UserDictionary() }));
            case "ranking/get":
                return Ok(Flags(action, new JsonObject
                {
                    ["ranking_data"] = Rules.Ranking(users.All, Int(action, "ranking_bottom", 0), Int(action, "ranking_top", 19)),
                }));
            case "reward/receive":
                user.ClearPending();
                return Ok(Flags(action, new JsonObject()));
            case "ad": return Ok(Flags(action, new JsonObject()));
            case "novel/read/end":
            {
                int id = Int(action, "novel_id", 0);
                if (!master.NovelIds.Contains(id)) return Error(400, "指定されたお話が見つかりません。");
                if (!user.Novels.Contains(id)) user.Novels.Add(id);
                return Ok(Flags(action, new JsonObject { ["user_novel"] = user.UserNovel() }));
            }
            case "menu/exp":
                Rules.AddExp(user, master, Random.Shared.Next(1, 11));
                return Ok(Flags(action, new JsonObject { ["user_data"] = user.UserData() }));
        }
        if (path.StartsWith("admin/debug/", StringComparison.Ordinal)) return Debug(user, path.Substring(12), action);
        return Error(404, "存在しないAPIです。");
    }

    JsonObject Login(JsonObject action)
    {
        var uuid = Str(action, "uuid");
        if (string.IsNullOrEmpty(uuid)) return Error(400, "端末情報がありません。");
        var u = users.Login(uuid, master);
        var reply = Flags(action, new JsonObject
        {
            ["auth_token"] = u.AuthToken,
            ["user_data"] = u.UserData(),
            ["user_stage"] = u.UserStage(),
            ["user_novel"] = u.UserNovel(),
            ["user_dictionary"] = u.UserDictionary(),
            ["resource_version"] = master.ResourceVersion.DeepClone(),
            ["master_version"] = master.MasterVersion.DeepClone(),
        });
        // The client opens the reward modal whenever user_reward is present, so it is sent only when something is pending.
        if (u.HasPending) reply["user_reward"] = u.UserReward();
        return Ok(reply);
    }

    JsonObject GameEnd(User u, JsonObject a)
    {
        var token = Str(a, "game_token");
        if (string.IsNullOrEmpty(token) || token != u.GameToken) return Error(400, "ゲーム情報が古くなっています。\nタイトルに戻ります。");
        int stageId = Int(a, "stage_id", 0);
        if (!master.Stages.TryGetValue(stageId, out var stage)) return Error(400, "存在しないステージです。");
        if (!u.StageScores.ContainsKey(stageId)) return Error(400, "まだ開放されていないステージです。");
        if (a["enemy_ids"] is not JsonArray arr || arr.Count != master.EnemyCount) return Error(400, "討伐情報が正しくありません。");
        var kills = arr.Select(n => n is JsonValue v ? (int)v.GetValue<double>() : 0).ToArray();

        u.GameToken = null;   // one game/end per game/start
        var result = Rules.GameEnd(u, master, stage, kills, Bool(a, "is_success"), Int(a, "user_life", 0),
            Int(a, "bow_attack_times", 0), Int(a, "bow_hit_times", 0), Bool(a, "is_continue"),
            Int(a, "fan_attack_times", 0), Int(a, "shikigami_attack_times", 0));

        var reply = new JsonObject
        {
            ["user_data"] = u.UserData(),
            ["user_stage"] = u.UserStage(),
            ["result_data"] = result,
        };
        if (u.HasPending) reply["user_reward"] = u.UserReward();
        return Ok(Flags(a, reply));
    }

    JsonObject CustomSave(User u, JsonObject a)
    {
        var name = (Str(a, "user_name") ?? u.Name).Trim();
        int ach = Int(a, "user_achievement", u.AchievementId), shi = Int(a, "user_shikigami", u.ShikigamiId);
        int bow = Int(a, "user_bow", u.BowId), dress = Int(a, "user_dress_type", u.DressType);
        var ng = Rules.CheckCustom(u, master, name, ach, shi, bow, dress);
        if (ng != null) return Ok(new JsonObject { ["user_data"] = u.UserData(), ["ng_message"] = ng });
        u.Name = name; u.AchievementId = ach; u.ShikigamiId = shi; u.BowId = bow; u.DressType = dress;
        return Ok(Flags(a, new JsonObject { ["user_data"] = u.UserData() }));
    }

    /// <summary>admin/debug/*: is_all grants everything of the kind, else the id column's item. New items become pending rewards.</summary>
    JsonObject Debug(User u, string kind, JsonObject a)
    {
        bool all = Bool(a, "is_all");
        switch (kind)
        {
            case "bow": Grant(all ? master.BowIds : One(a, "bow_id", master.BowIds), u.Bows, u.PendingBows); break;
            case "shikigami": Grant(all ? master.ShikigamiIds : One(a, "shikigami_id", master.ShikigamiIds), u.Shikigami, u.PendingShikigami); break;
            case "achievement": Grant(all ? master.AchievementIds : One(a, "achievement_id", master.AchievementIds), u.Achievements, u.PendingAchievements); break;
            case "dictionary":
                foreach (var id in all ? master.Enemies.Keys : One(a, "enemy_id", master.Enemies.Keys))
                {
                    if (u.Dictionary.ContainsKey(id)) continue;
                    u.Dictionary[id] = 1;
                    u.PendingEnemies.Add(id);
                }
                break;
            case "stage":
                foreach (var id in all ? master.Stages.Keys : One(a, "stage_id", master.Stages.Keys))
                    Rules.UnlockWithPrerequisites(u, master, master.Stages[id]);
                break;
            case "user/lv":
                Rules.SetLevel(u, master, all ? master.MaxLv : Int(a, "lv", u.Lv));
                break;
            default: return Error(404, "存在しないAPIです。");
        }
        return Ok(Flags(a, new JsonObject { ["user_data"] = u.UserData() }));
    }

    static IEnumerable<int> One(JsonObject a, string key, IEnumerable<int> valid)
    {
        int id = Int(a, key, 0);
        return valid.Contains(id) ? new[] { id } : Array.Empty<int>();
    }

    static void Grant(IEnumerable<int> ids, SortedSet<int> owned, List<int> pending)
    {
        foreach (var id in ids.ToList())
            if (owned.Add(id)) pending.Add(id);
    }

    static string Str(JsonObject a, string key) => a[key] is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;

    static int Int(JsonObject a, string key, int def)
    {
        if (a[key] is not JsonValue v) return def;
        if (v.TryGetValue<double>(out var d)) return (int)d;
        if (v.TryGetValue<string>(out var s) && int.TryParse(s, out var i)) return i;
        return def;
    }

    static bool Bool(JsonObject a, string key)
    {
        if (a[key] is not JsonValue v) return false;
        if (v.TryGetValue<bool>(out var b)) return b;
        if (v.TryGetValue<string>(out var s)) return s == "true" || s == "1";
        return v.TryGetValue<double>(out var d) && d != 0;
    }
}
