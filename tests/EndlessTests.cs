using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TALLENEX.Debug;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class EndlessTests
    {
        /// <summary>A new user named name, stories read, endless opened (debug grant of stage 20), logged in again: the menu.</summary>
        static TestGame EndlessUser(string name)
        {
            string dataPath;
            using (var first = new TestGame())
            {
                first.ToMenu();
                foreach (var id in new[] { 200, 1, 2, 3 }) Api.CallNovelReadEndApi(id);
                DebugApi.CallDebuGetStageApi(false, 20);
                GameManager.Instance.UserData.name = name;
                Api.CallCustomSaveApi();
                first.Run("wait 0.5");
                dataPath = first.DataPath;
            }
            var game = new TestGame(dataPath);
            game.Run("wait 5", "call TitleController.TapStart");
            Until(game, () => Object.FindObjectsOfType<ModalReward>().Length > 0);
            game.Run("wait 0.5", "call ModalReward.DestroyModal");
            return game;
        }

        /// <summary>Presses the endless button once the menu shows it.</summary>
        static void OpenEndless(TestGame game)
        {
            Until(game, () => Object.FindObjectsOfType<StageButton>().Any(b => b.name == "button[5]" && b.gameObject.activeInHierarchy));
            game.Run("click button", "wait 1");
        }

        /// <summary>From the endless result back to the menu, closing the reward modal if the run earned one.</summary>
        static void BackToMenu(TestGame game)
        {
            game.Run("call ModalEndlessResult.OnPushBack");
            Until(game, () => Object.FindObjectsOfType<MenuController>().Length > 0);
            game.Run("wait 1.5");
            if (Object.FindObjectsOfType<ModalReward>().Length > 0) game.Run("call ModalReward.DestroyModal", "wait 0.5");
        }

        static void Until(TestGame game, System.Func<bool> done, int seconds = 10)
        {
            for (int i = 0; i < seconds * 4 && !done(); i++) game.Run("wait 0.25");
            Assert.True(done());
        }

        /// <summary>The endless button, then the ranking page: the rows (name, score, own mark) and the user's row.</summary>
        static (List<(string name, int score, bool mine)> rows, string user) Ranking(TestGame game)
        {
            OpenEndless(game);
            var screen = game.Run("call ModalEndless.OnPushChangePage 1", "wait 1", "screen");
            var rows = new List<(string, int, bool)>();
            foreach (Match m in Regex.Matches(screen, @"data\[\d+\] \[RankingData\]\n(?:\s+(?!\s|data\[|userData).*\n)*"))
                rows.Add((Regex.Match(m.Value, "uName \\[Text\\] text=\"(.*)\"").Groups[1].Value,
                    int.Parse(Regex.Match(m.Value, "score \\[Text\\] text=\"(\\d+)\"").Groups[1].Value), m.Value.Contains("myRankMark")));
            var user = Regex.Match(screen, @"userData \[RankingData\]\n(\s+.*\n){5}").Value;
            game.Run("call ModalEndless.Cancel", "wait 0.5");
            return (rows, user);
        }

        /// <summary>From the menu: starts endless, shoots the front enemy until kills are down, lets the rest reach Miko,
        /// declines the continue ("finish"), and taps for the result.</summary>
        static string PlayToResult(TestGame game, int kills, bool reveal = false)
        {
            if (SceneManager.GetActiveScene().name == "scene_Menu")
            {
                OpenEndless(game);
                game.Run("call ModalEndless.OnPushStageStart");
            }
            Until(game, () => GameController.Instance != null && GameTests.State == GameState.GAME_PLAYING);
            for (int k = 0; k < 30 && GameController.Instance.gameScore.EnemyDethCount.Sum() < kills; k++)
            {
                var enemy = Object.FindObjectsOfType<Enemy>().Where(e => e.State.GetCurrentState() == Enemy.EnemyState.MOVE)
                    .OrderBy(e => e.transform.position.x).FirstOrDefault();
                if (enemy == null) game.Run("wait 0.3");
                else GameTests.Shoot(game, enemy.transform.position + new Vector3(-1.5f, 0));
            }
            Assert.True(GameController.Instance.gameScore.EnemyDethCount.Sum() >= kills);
            Until(game, () => GameTests.State == GameState.CONTINUE_MODAL, 40);
            Assert.Contains("failedImage [Image] sprite=finish", game.Run("call ModalContinue.FaildStage", "wait 1.5", "screen"));
            return game.Run("call GameUIController.OnPushResult", reveal ? "wait 7" : "wait 1", reveal ? "wait 0" : "call ModalEndlessResult.Skip", "wait 1.5", "screen");
        }

        static int Shown(string screen, string score) =>
            int.Parse(string.Concat(Regex.Matches(Regex.Match(screen, score + @" \[ScoreController\]\n(\s+(numberArray|spDot).*\n)*").Value, @"sprite=(\d)")
                .Select(m => m.Groups[1].Value).Reverse()).PadLeft(1, '0'));

        [Fact]
        public void TwoUsersEndlessRunsRankByBestScoreEachWithItsOwnRowAndALowerRetryKeepsTheBest()
        {
            int scoreA;
            using (var a = EndlessUser("あかね"))
            {
                var (_, outside) = Ranking(a);
                Assert.Contains("rank [Text] text=\"圏外\"", outside);
                Assert.Contains("score [Text] text=\"0\"", outside);

                var result = PlayToResult(a, 1, reveal: true);
                scoreA = GameController.Instance.gameUIController.ResultData.BaseScore;
                Assert.True(scoreA > 0);
                Assert.Equal(GameController.Instance.gameScore.EnemyDethCount.Sum(), Shown(result, "killScore"));
                Assert.Equal(scoreA, Shown(result, "stageScore"));
                Assert.Equal(0, Shown(result, "bestScore"));
                Assert.Contains("stampImage", result);
                Assert.Contains("buttonObj", result);

                BackToMenu(a);
                var (rows, user) = Ranking(a);
                Assert.Contains(("あかね", scoreA, true), rows);
                Assert.Equal(rows.Select(r => r.score).OrderByDescending(s => s), rows.Select(r => r.score));
                Assert.Contains($"rank [Text] text=\"{rows.FindIndex(r => r.mine) + 1}\"", user);
            }
            using (var b = EndlessUser("あおい"))
            {
                var result = PlayToResult(b, 3);
                int scoreB = GameController.Instance.gameUIController.ResultData.BaseScore;
                Assert.Equal(scoreB, Shown(result, "stageScore"));
                Assert.Contains("stampImage", result);

                var token = GameManager.Instance.GameToken;
                Assert.Contains("[scene] scene_Game", b.Run("call ModalEndlessResult.OnPushRetry", "wait 2"));
                Assert.NotEqual(token, GameManager.Instance.GameToken);
                result = PlayToResult(b, 0);
                Assert.Equal(scoreB, Shown(result, "bestScore"));
                Assert.DoesNotContain("stampImage", result);
                Assert.Equal(scoreB, GameManager.Instance.UserStage.GetUserStageScore(20));

                BackToMenu(b);
                var (rows, user) = Ranking(b);
                Assert.Equal(rows.Select(r => r.score).OrderByDescending(s => s), rows.Select(r => r.score));
                int ia = rows.IndexOf(("あかね", scoreA, false)), ib = rows.IndexOf(("あおい", scoreB, true));
                Assert.True(ia >= 0 && ib >= 0 && (scoreA >= scoreB) == (ia < ib), string.Join(",", rows) + $" A={scoreA} B={scoreB}");
                Assert.Single(rows, r => r.mine);
                Assert.Contains($"rank [Text] text=\"{ib + 1}\"", user);
                Assert.Contains($"score [Text] text=\"{scoreB}\"", user);
            }
        }
    }
}
