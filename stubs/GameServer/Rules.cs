// Stand-in for the game's server game rules: scores, grades, experience, stage unlocks, earned items and name checks.
using System.Globalization;
using System.Text.Json.Nodes;

public static class Rules
{
    public const int EndlessStageId = 20;
    public const int LifeBonus = 200;         // per remaining life on a clear
    public const int AccuracyBonus = 600;     // times hits / shots on a clear
    public const int ClearExpPerDifficulty = 20;

    static readonly string[] StageMessages =
    {
        "今回は残念……。構えを見直して、もう一度挑戦しよう！",
        "修行完了！ 次はもっと多くの妖を祓ってみよう。",
        "見事な腕前！ この調子で修行を続けよう。",
        "完璧！ 弓巫女の鑑だね！",
    };
    static readonly string[] EndlessMessages =
    {
        "まずは肩慣らし。次はもっと先まで進もう！",
        "なかなかの粘り！ 妖の動きをよく見て祓おう。",
        "すごい集中力！ 十万点も夢じゃないよ。",
        "十万点突破！ 無尽の修行場の達人だね！",
    };

    /// <summary>Per-kill score as the client counts it: (int)((int)(exp * ExpRate) * 4.5).</summary>
    public static int KillScore(int exp, float expRate) => (int)((int)(exp * expRate) * 4.5f);

    /// <summary>
    /// game/end after validation. Score: baseScore = Σ kills_i · KillScore(exp_i, ExpRate of the stage's difficulty).
    /// bonusScore (normal stages, cleared only) = user_life·200 + 600·hits/shots, halved when is_continue.
    /// grade 0..3: 0 = not cleared; else 3 when total ≥ 90 % of the stage's reference score
    /// (every type-1 wave enemy killed plus the full 3-life, all-hit bonus), 2 when ≥ 60 %, else 1.
    /// Endless (stage 20): no bonus, grade by baseScore (20000 / 50000 / over 100000), its best is baseScore.
    /// Exp gain = Σ kills_i · exp_i (master exp) + 20·difficulty on a normal clear.
    /// </summary>
    public static JsonObject GameEnd(User u, MasterData m, StageRow stage, int[] kills, bool success, int life,
        int shots, int hits, bool isContinue, int ogi, int shikigamiUses)
    {
        bool endless = stage.Id == EndlessStageId;
        bool cleared = success && !endless;
        float rate = m.ExpRate(stage.Difficulty);

        int baseScore = 0, expGain = 0, killSum = 0;
        for (int i = 0; i < kills.Length; i++)
        {
            int n = Math.Max(0, kills[i]);
            if (n == 0 || !m.Enemies.TryGetValue(i + 1, out var enemy)) continue;
            baseScore += n * KillScore(enemy.Exp, rate);
            expGain += n * enemy.Exp;
            killSum += n;
            // Kills go to the enemy book; a first-time enemy is a pending reward.
            if (!u.Dictionary.ContainsKey(enemy.Id)) { u.Dictionary[enemy.Id] = 0; Pend(u.PendingEnemies, enemy.Id); }
            u.Dictionary[enemy.Id] += n;
        }
        u.TotalKillCount += killSum;

        int bonusScore = 0;
        if (cleared)
        {
            bonusScore = Math.Clamp(life, 0, 3) * LifeBonus;
            if (shots > 0) bonusScore += AccuracyBonus * Math.Min(hits, shots) / shots;
            if (isContinue) bonusScore /= 2;
            expGain += ClearExpPerDifficulty * stage.Difficulty;
        }
        int totalScore = baseScore + bonusScore;

        int grade;
        if (endless) grade = baseScore > 100000 ? 3 : baseScore >= 50000 ? 2 : baseScore >= 20000 ? 1 : 0;
        else if (!cleared) grade = 0;
        else
        {
            int reference = Math.Max(1, ReferenceScore(m, stage));
            grade = totalScore * 10 >= reference * 9 ? 3 : totalScore * 10 >= reference * 6 ? 2 : 1;
        }

        AddExp(u, m, expGain);

        int best = endless ? baseScore : totalScore;
        if (u.StageScores.TryGetValue(stage.Id, out var old) && best > old) u.StageScores[stage.Id] = best;

        if (cleared && u.ClearedStages.Add(stage.Id))
            FirstClear(u, m, stage);

        return new JsonObject
        {
            ["stageId"] = stage.Id,
            ["arrowAttackCount"] = shots, ["arrowHitCount"] = hits,
            ["ogiUseCount"] = ogi, ["shikigamiUseCount"] = shikigamiUses,
            ["enemyDethCount"] = new JsonArray(kills.Select(k => (JsonNode)k).ToArray()),
            ["totalScore"] = totalScore, ["baseScore"] = baseScore, ["bonusScore"] = bonusScore,
            ["grade"] = grade,
            ["message"] = (endless ? EndlessMessages : StageMessages)[grade],
        };
    }

    /// <summary>Score for killing every enemy of the stage's type-1 waves, plus the largest clear bonus.</summary>
    static int ReferenceScore(MasterData m, StageRow stage)
    {
        float rate = m.ExpRate(stage.Difficulty);
        int sum = 3 * LifeBonus + AccuracyBonus;
        foreach (var w in m.Waves)
        {
            if (w.StageId != stage.Id || w.WaveType != 1) continue;
            foreach (var we in m.WaveEnemies)
                if (we.WaveId == w.WaveId && m.Enemies.TryGetValue(we.EnemyId, out var e))
                    sum += KillScore(e.Exp, rate);
        }
        return sum;
    }

    /// <summary>
    /// Unlocks on the first clear of (map, difficulty):
    /// maps 1–4: (map, difficulty+1), and for difficulty 1 also (map+1, 1) — so map 4's difficulty 1 opens map 5;
    /// map 5: (5, difficulty+1), and any map-5 clear opens the endless stage 20.
    /// Items: the first clear of (map, 1), map 1–5, earns achievement, bow and shikigami id map+1, each if the master has it.
    /// </summary>
    static void FirstClear(User u, MasterData m, StageRow stage)
    {
        Unlock(u, m.StageAt(stage.Map, stage.Difficulty + 1));
        if (stage.Map <= 4 && stage.Difficulty == 1) Unlock(u, m.StageAt(stage.Map + 1, 1));
        if (stage.Map == 5 && m.Stages.TryGetValue(EndlessStageId, out var endless)) Unlock(u, endless);

        if (stage.Difficulty == 1 && stage.Map <= 5)
        {
            int id = stage.Map + 1;
            if (m.AchievementIds.Contains(id) && u.Achievements.Add(id)) Pend(u.PendingAchievements, id);
            if (m.BowIds.Contains(id) && u.Bows.Add(id)) Pend(u.PendingBows, id);
            if (m.ShikigamiIds.Contains(id) && u.Shikigami.Add(id)) Pend(u.PendingShikigami, id);
        }
    }

    public static void Unlock(User u, StageRow s)
    {
        if (s == null || u.StageScores.ContainsKey(s.Id)) return;
        u.StageScores[s.Id] = 0;
        Pend(u.PendingStages, s.Id);
    }

    /// <summary>Debug grant of a stage: also opens what the menu needs before it (lower difficulties, difficulty 1 of earlier maps).</summary>
    public static void UnlockWithPrerequisites(User u, MasterData m, StageRow s)
    {
        for (int map = 1; map < s.Map; map++) Unlock(u, m.StageAt(map, 1));
        foreach (var other in m.Stages.Values)
            if (other.Map == s.Map && other.Difficulty <= s.Difficulty) Unlock(u, other);
    }

    static void Pend(List<int> list, int id) { if (!list.Contains(id)) list.Add(id); }

    public static void AddExp(User u, MasterData m, int gain)
    {
        u.TotalExp += Math.Max(0, gain);
        var lv = m.LevelFor(u.TotalExp);
        u.Lv = lv.Lv;
        u.UserAttack = lv.UserAttack;
    }

    public static void SetLevel(User u, MasterData m, int lv)
    {
        var row = m.Level(Math.Clamp(lv, 1, m.MaxLv)) ?? m.LevelFor(0);
        u.Lv = row.Lv; u.TotalExp = row.TotalExp; u.UserAttack = row.UserAttack;
    }

    /// <summary>
    /// custom/save check; null when valid. A changed name must be 1–10 characters after trimming and hold no word of
    /// rules.json's ng_words (case-insensitive). An unchanged name is not re-checked, so equipment and outfit saves
    /// work before a name is chosen. Ids must be owned and in the master; dress_type 1 (miko) or 2 (uniform).
    /// </summary>
    public static string CheckCustom(User u, MasterData m, string name, int achievement, int shikigami, int bow, int dress)
    {
        if (name != u.Name)
        {
            int len = new StringInfo(name).LengthInTextElements;
            if (len < 1 || len > 10) return "名前は1〜10文字で入力してください。";
            var lower = name.ToLowerInvariant();
            foreach (var w in m.NgWords)
                if (w.Length > 0 && lower.Contains(w.ToLowerInvariant())) return "使用できない言葉が含まれています。";
        }
        if (!m.AchievementIds.Contains(achievement) || !u.Achievements.Contains(achievement)) return "所持していない称号が選ばれています。";
        if (!m.ShikigamiIds.Contains(shikigami) || !u.Shikigami.Contains(shikigami)) return "所持していない式神が選ばれています。";
        if (!m.BowIds.Contains(bow) || !u.Bows.Contains(bow)) return "所持していない弓が選ばれています。";
        if (dress != 1 && dress != 2) return "衣装の指定が正しくありません。";
        return null;
    }

    /// <summary>Users with a stage-20 best above 0, best first (ties: lower user_id first); rows [bottom, top).</summary>
    public static JsonObject Ranking(IEnumerable<User> users, int bottom, int top)
    {
        var ranked = users
            .Select(u => (u, score: u.StageScores.TryGetValue(EndlessStageId, out var s) ? s : 0))
            .Where(x => x.score > 0)
            .OrderByDescending(x => x.score).ThenBy(x => x.u.Id)
            .ToList();
        var list = new JsonArray();
        for (int i = Math.Max(0, bottom); i < Math.Min(top, ranked.Count); i++)
        {
            var (u, score) = ranked[i];
            list.Add(new JsonObject
            {
                ["name"] = u.Name, ["achievement_id"] = u.AchievementId, ["lv"] = u.Lv,
                ["user_id"] = u.Id, ["score"] = score, ["rank"] = i + 1,
            });
        }
        return new JsonObject { ["_rankingList"] = list };
    }
}
