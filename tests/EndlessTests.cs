/*
 * Plays endless mode end to end for two users through TestGame, and each helper leaves the screen
 * the next one expects, so the calls must go in this order. EndlessUser prepares a user in one
 * game and logs in again from its data path. Ranking parses the ranking page out of the screen
 * dump with regexes. PlayToResult plays one run until its result has finished counting up, and
 * Shown reads a score back from its digit sprites. The one test checks that the ranking keeps and
 * orders each user's best score, and that a lower retry does not replace it.
 */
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
            // The first game is disposed at the end of the using block; dataPath carries its saved
            // data over to the second game, which logs in from it.
            string dataPath;
            using (var first = new TestGame())
            {
                first.ToMenu();
                // The novel ids are marked read and stage 20 is granted through the debug call;
                // the name is then saved with a request the test waits on, before the data path is
                // taken.
                foreach (var id in new[] { 200, 1, 2, 3 }) Api.CallNovelReadEndApi(id);
                DebugApi.CallDebuGetStageApi(false, 20);
                GameManager.Instance.UserData.name = name;
                first.Request(cb => Api.CallCustomSaveApi(cb));
                dataPath = first.DataPath;
            }
            var game = new TestGame(dataPath);
            // Logging in again builds the menu from the state saved above, and that login brings
            // up the reward modal, which is closed before the menu is used.
            game.Login();
            game.Until(TestGame.Any<ModalReward>, "the rewards");
            game.Run("wait 0.5", "call ModalReward.DestroyModal");
            return game;
        }

        /// <summary>Presses the endless button once the menu shows it.</summary>
        static void OpenEndless(TestGame game)
        {
            // The endless entry is the StageButton named button[5], and it is pressed only once it
            // is active in the hierarchy.
            game.Until(() => Object.FindObjectsOfType<StageButton>().Any(b => b.name == "button[5]" && b.gameObject.activeInHierarchy), "the endless button");
            game.Run("click button", "wait 1");
        }

        /// <summary>From the endless result back to the menu, closing the reward modal if the run earned one.</summary>
        static void BackToMenu(TestGame game)
        {
            game.Run("call ModalEndlessResult.OnPushBack");
            game.Until(TestGame.Any<MenuController>, "the menu");
            game.Run("wait 1.5");
            // The reward modal appears only when the run earned something, so it is closed only if
            // one is found.
            if (Object.FindObjectsOfType<ModalReward>().Length > 0) game.Run("call ModalReward.DestroyModal", "wait 0.5");
        }

        /// <summary>The endless button, then the ranking page: the rows (name, score, own mark) and the user's row.</summary>
        static (List<(string name, int score, bool mine)> rows, string user) Ranking(TestGame game)
        {
            OpenEndless(game);
            game.Run("call ModalEndless.OnPushChangePage 1");
            // The pattern matches only after the userData block has reached its rank text, so the
            // page is filled before the rows are read.
            var screen = game.Until(s => Regex.IsMatch(s, @"userData \[RankingData\]\n(\s+.*\n)*?\s+rank \[Text\] text="), "the ranking");
            var rows = new List<(string, int, bool)>();
            // Each match runs from a data[n] header over the lines that follow it, stopping at a
            // line that is deeper-indented, starts a new data[ block or starts userData; int.Parse
            // throws if a row shows no digit score.
            foreach (Match m in Regex.Matches(screen, @"data\[\d+\] \[RankingData\]\n(?:\s+(?!\s|data\[|userData).*\n)*"))
                rows.Add((Regex.Match(m.Value, "uName \\[Text\\] text=\"(.*)\"").Groups[1].Value,
                    int.Parse(Regex.Match(m.Value, "score \\[Text\\] text=\"(\\d+)\"").Groups[1].Value), m.Value.Contains("myRankMark")));
            // The user's row is its header plus the next five lines; the asserts search that text
            // for the rank and the score.
            var user = Regex.Match(screen, @"userData \[RankingData\]\n(\s+.*\n){5}").Value;
            // Cancelling the endless modal returns to the menu, so Ranking can be called again.
            game.Run("call ModalEndless.Cancel", "wait 0.5");
            return (rows, user);
        }

        /// <summary>From the menu: starts endless, shoots the front enemy until kills are down, lets the rest reach Miko,
        /// declines the continue ("finish"), and taps for the result.</summary>
        static string PlayToResult(TestGame game, int kills, bool reveal = false)
        {
            // The modal is opened only from the menu; after a retry the game scene is already
            // running.
            if (SceneManager.GetActiveScene().name == "scene_Menu")
            {
                OpenEndless(game);
                game.Run("call ModalEndless.OnPushStageStart");
            }
            game.Until(() => GameController.Instance != null && GameTests.State == GameState.GAME_PLAYING, "the play");
            game.Until(() =>
            {
                // The front enemy is the moving one with the smallest x, and the aim point is 1.5
                // units to its left. With kills 0 nothing is shot, and every enemy walks through
                // to Miko.
                var enemy = Object.FindObjectsOfType<Enemy>().Where(e => e.State.GetCurrentState() == Enemy.EnemyState.MOVE)
                    .OrderBy(e => e.transform.position.x).FirstOrDefault();
                if (enemy != null && GameController.Instance.gameScore.EnemyDethCount.Sum() < kills) GameTests.Shoot(game, enemy.transform.position + new Vector3(-1.5f, 0));
                return GameController.Instance.gameScore.EnemyDethCount.Sum() >= kills;
            }, kills + " kills", 120);
            game.Until(() => GameTests.State == GameState.CONTINUE_MODAL, "the continue", 120);
            game.Run("call ModalContinue.FaildStage");
            game.Until("failedImage [Image] sprite=finish");
            // Without reveal, Skip jumps the count-up; with reveal, "wait 0" leaves the count-up
            // to run.
            game.Run("call GameUIController.OnPushResult", "wait 1", reveal ? "wait 0" : "call ModalEndlessResult.Skip");
            string last = null;
            // The result counts as settled once two screens in a row show the same three scores
            // and the buttons are up. For example, "120,0,1" seen twice passes; last keeps the
            // previous screen's string.
            return game.Until(s =>
            {
                var scores = string.Join(",", new[] { "stageScore", "bestScore", "killScore" }.Select(f => Shown(s, f)));
                bool counted = scores == last;
                last = scores;
                return counted && s.Contains("buttonObj");
            }, "the result counted up");
        }

        /// <summary>
        /// The digit of each sprite=N in the score's block is taken, the list reversed and joined,
        /// so sprites 3, 2, 1 read as 123. PadLeft turns a block with no digits into "0".
        /// </summary>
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
                // Before any run, the user's row shows the unranked rank text and a score of 0.
                Assert.Contains("rank [Text] text=\"圏外\"", outside);
                Assert.Contains("score [Text] text=\"0\"", outside);

                // Killing one enemy gives a score above zero. bestScore shows 0 because it is the
                // first run, and the stamp appears, the one a lower retry must not show.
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
                // The rows must already be sorted by score from high to low, and the user's rank
                // text is the 1-based position of its own marked row.
                Assert.Equal(rows.Select(r => r.score).OrderByDescending(s => s), rows.Select(r => r.score));
                Assert.Contains($"rank [Text] text=\"{rows.FindIndex(r => r.mine) + 1}\"", user);
            }
            using (var b = EndlessUser("あおい"))
            {
                // B kills 3 enemies but the test does not assume which user scores higher; the
                // ordering check below works either way.
                var result = PlayToResult(b, 3);
                int scoreB = GameController.Instance.gameUIController.ResultData.BaseScore;
                Assert.Equal(scoreB, Shown(result, "stageScore"));
                Assert.Contains("stampImage", result);

                // A changed game token shows that the retry started a new game, not just a reload
                // of the old scene.
                var token = GameManager.Instance.GameToken;
                b.Run("call ModalEndlessResult.OnPushRetry");
                b.Until(() => SceneManager.GetActiveScene().name == "scene_Game" && GameController.Instance != null && GameManager.Instance.GameToken != token, "the retry");
                // The retry kills none, so its score is lower: bestScore stays at scoreB, no stamp
                // shows, and the server's stage 20 score keeps scoreB.
                result = PlayToResult(b, 0);
                Assert.Equal(scoreB, Shown(result, "bestScore"));
                Assert.DoesNotContain("stampImage", result);
                Assert.Equal(scoreB, GameManager.Instance.UserStage.GetUserStageScore(20));

                BackToMenu(b);
                var (rows, user) = Ranking(b);
                Assert.Equal(rows.Select(r => r.score).OrderByDescending(s => s), rows.Select(r => r.score));
                // Seen from B, A's row carries no own mark. With equal scores, A must be listed
                // before B.
                int ia = rows.IndexOf(("あかね", scoreA, false)), ib = rows.IndexOf(("あおい", scoreB, true));
                Assert.True(ia >= 0 && ib >= 0 && (scoreA >= scoreB) == (ia < ib), string.Join(",", rows) + $" A={scoreA} B={scoreB}");
                Assert.Single(rows, r => r.mine);
                Assert.Contains($"rank [Text] text=\"{ib + 1}\"", user);
                Assert.Contains($"score [Text] text=\"{scoreB}\"", user);
            }
        }
    }
}
