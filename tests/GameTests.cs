/*
 * Provides the shared steps of the stage tests and tests a stage from its modal through play to
 * the result. OpenStage and OpenMap bring a fresh user to a map's stage modal, and StartStage
 * waits for the game scene or the network error. Shoot turns a target point into a touch drag that
 * allows for gravity, and Lives counts the life icons shown. The tests cover stage start and its
 * sounds, a failed sound download, a full clear with its score and exp, and a failed stage.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TALLENEX.Prefs;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class GameTests
    {
        /// <summary>In the menu with the first story and the training, operation and result tutorials read: the stage modal of
        /// map 1 by its button (another map, not opened for a new user, by the menu's handler as test setup).</summary>
        internal static string OpenStage(TestGame game, int map = 0)
        {
            // The first story and the three tutorials are marked read, and the test waits on the
            // last request, so the menu offers the stages.
            game.ToMenu();
            foreach (var id in new[] { 200, 1, 2 }) Api.CallNovelReadEndApi(id);
            game.Request(cb => Api.CallNovelReadEndApi(3, cb));
            if (map == 0) return OpenMap(game, map);
            // Only map 0 is opened by its button; any other map goes through the menu's handler.
            game.Run("call MenuController.OnPushStage " + map);
            return game.Until("ModalStage(Clone)");
        }

        /// <summary>From the menu: the map's button, pressed once it can be (after the rewards), opens the stage modal.</summary>
        internal static string OpenMap(TestGame game, int map)
        {
            // Each check closes any reward modal first, because the map button becomes
            // interactable only once the rewards are gone.
            game.Until(() =>
            {
                if (TestGame.Any<ModalReward>()) game.Run("call ModalReward.DestroyModal", "wait 0.5");
                return Object.FindObjectsOfType<StageButton>().Any(b => b.name == "button[" + map + "]" && b.transform.Find("button").GetComponent<Button>().IsInteractable());
            }, "map " + map);
            game.Run("click button@" + map);
            return game.Until("ModalStage(Clone)");
        }

        /// <summary>The difficulty's start: until the game scene (or the error modal) is up.</summary>
        internal static string StartStage(TestGame game, int difficulty = 0)
        {
            game.Run("call ModalStage.SetStageDifficulty " + difficulty, "call ModalStage.OnPushStageStart");
            // The wait ends on either outcome, so a test can assert on the error as well as on the
            // game.
            return game.Until(s => s.Contains("\nGameController [") || s.Contains("ModalNetworkError"), "the game or its error");
        }

        internal static void Playing(TestGame game) => game.Until(() => State == GameState.GAME_PLAYING, "the play");

        internal static GameState State => GameController.Instance.gameState.GetCurrentState();

        /// <summary>A drag from the right of Miko back along the aim (gravity allowed for) toward target, held hold seconds;
        /// the finger may be lifted over a button.</summary>
        internal static void Shoot(TestGame game, Vector2 target, float hold = 0.3f, bool releaseOverUI = false)
        {
            // The drag starts 1.5 right of and 1 above Miko. Each round takes the flight time t =
            // dx / (40 cos angle), then raises the angle so the drop of 4.905 t² is made up. For a
            // level target 20 ahead: t = 0.5, drop ≈ 1.23, angle ≈ 3.5°.
            Vector2 from = Miko.Instance.transform.position + new Vector3(1.5f, 1f);
            float dx = target.x - from.x, dy = target.y - from.y, angle = Mathf.Atan2(dy, dx);
            for (int i = 0; i < 4; i++) { float t = dx / (40 * Mathf.Cos(angle)); angle = Mathf.Atan2(dy + 4.905f * t * t, dx); }
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            // The finger moves 405 pixels from (1200, 540), opposite the aim, so the pull points
            // back along the shot.
            string end = string.Format(inv, "{0} {1}", 1200 - 405 * Mathf.Cos(angle), 540 - 405 * Mathf.Sin(angle));
            game.Run("touch began 1200 540", "wait 0.05", "touch moved " + end, "wait " + hold.ToString(inv));
            // PointerOverUI is set only for the release and is reset in finally, so later touches
            // see the field again.
            UnityEngine.EventSystems.EventSystem.PointerOverUI = releaseOverUI;
            try
            {
                game.Run("touch ended " + end, "wait 0.5");
            }
            finally
            {
                UnityEngine.EventSystems.EventSystem.PointerOverUI = false;
            }
        }

        /// <summary>The life icons the screen shows (a lost one is scaled to nothing).</summary>
        internal static int Lives(string screen) => Regex.Matches(Regex.Match(screen, @"playerLife \[PlayerLife\]\n(    .*\n)*").Value, @"lifeImage\[").Count;

        static readonly System.Globalization.CultureInfo Inv = System.Globalization.CultureInfo.InvariantCulture;

        static AudioSource Bgm => Object.FindObjectsOfType<AudioSource>().First(a => a.name == "asBGM");

        [Fact]
        public void StageStartShowsTheOpenedDifficultiesThenLoadsTheGameWithItsBundledSounds()
        {
            using var game = new TestGame();
            // Difficulty 1 must stay hidden even with the local clear flag for stage 1 set.
            ACPrefs.SetBool(PrefsType.STAGE_CLEAR, true, 1);
            var modal = OpenStage(game);
            Assert.Contains("difficultyButton[0]", modal);
            Assert.DoesNotContain("difficultyButton[1]", modal);
            Assert.Contains("flower", modal);
            Assert.Contains("難易度：初伝", modal);

            Assert.Contains("background [Image] sprite=haikei_1_back", StartStage(game));
            Assert.Contains("[scene] scene_LoadGame", game.Output.ToString());
            Assert.True(Bgm.isPlaying);
            Assert.Equal("BGM_scene_Game", Bgm.clip.name);
        }

        [Fact]
        public void AFailedSoundDownloadShowsTheErrorAndOkReturnsToTheTitle()
        {
            using var game = new TestGame();
            var bundle = Path.Combine(System.AppContext.BaseDirectory, "data/cdn/Assets/Android/Sounds/scene_Game/bundle_voice");
            // Moving the voice bundle out of the data folder makes its download fail with 404;
            // finally puts it back for the other tests.
            File.Move(bundle, bundle + ".away", true);
            try
            {
                OpenStage(game);
                StartStage(game);
                Assert.Equal("scene_LoadGame", SceneManager.GetActiveScene().name);
                game.Until("エラーコード:404");
            }
            finally
            {
                File.Move(bundle + ".away", bundle, true);
            }
            game.Run("call ModalNetworkError.OnPushOkButtonDown");
            game.Until(TestGame.Any<TitleController>, "the title");
        }
    
        [Fact]
        public void AStagePlayedToAClearScoresTheKillsShowsTheServersResultAndOpensTheNextStage()
        {
            using var game = new TestGame();
            OpenStage(game);
            StartStage(game);
            Playing(game);
            // Drawn on the field, released over a button: the arrow still leaves and Miko can draw again.
            Shoot(game, new Vector2(10, 0), 1.3f, releaseOverUI: true);
            // An arrow released over a button still counts as an attack, and Miko's animator comes
            // back on.
            Assert.Equal(1, GameController.Instance.gameScore.ArrowAttackCount);
            game.Until(() => PlayerController.Instance.animator.enabled, "Miko's animator back on");
            // Aimed from where the screen shows the enemies.
            game.Until(() =>
            {
                // Enemy positions are parsed from the screen and limited to a window around the
                // field; the one with the smallest x is shot.
                var at = Regex.Matches(game.Run("screen"), @"Enemy\(Clone\) \[[^\n]*pos=\(([-\d.]+), ([-\d.]+)\)")
                    .Select(m => new Vector2(float.Parse(m.Groups[1].Value, Inv), float.Parse(m.Groups[2].Value, Inv)))
                    .Where(p => p.x > -19 && p.x < 40 && Mathf.Abs(p.y) < 20).OrderBy(p => p.x).ToArray();
                if (at.Length > 0 && State == GameState.GAME_PLAYING) Shoot(game, at[0] + new Vector2(-1.5f, 0));
                return State != GameState.GAME_PLAYING;
            }, "the end of the play", 240);
            Assert.Equal(GameState.RESULT_CLEAR_PRODUCT, State);
            var score = GameController.Instance.gameScore;
            var kills = score.EnemyDethCount;
            Assert.Equal(14, kills.Sum());
            // Each kind scores its kill count times int(exp × 4.5), and the total is the sum over
            // the 14 kills.
            Assert.Equal(kills.Select((n, i) => n * (int)(Master.Enemy.Instance.GetEnemy(i + 1).Exp * 4.5f)).Sum(), GameController.Instance.totalScore);
            game.Until("clearImage");

            game.Run("call GameUIController.OnPushResult");
            var result = game.Until("buttonObj");
            Assert.Equal(GameController.Instance.totalScore, GameController.Instance.gameUIController.ResultData.BaseScore);
            Assert.Contains("ModalResult", result);
            Assert.Contains("comment [Text] text=\"", result);
            Assert.True(ACPrefs.GetBool(PrefsType.STAGE_CLEAR, false, 1));

            game.Run("call ModalResult.OnPushBack");
            game.Until("難易度");
            // The rewards and the story that the clear opened, read through.
            game.Until(s =>
            {
                if (s.Contains("ModalReward")) game.Run("call ModalReward.DestroyModal", "wait 0.5");
                else if (s.Contains("Story(Clone)")) game.Run("click btnNextText", "wait 0.05", "click btnNext");
                return !s.Contains("ModalReward") && !s.Contains("Story(Clone)");
            }, "the rewards and the story closed", 120);
            Assert.Contains("difficultyButton[1]", OpenMap(game, 0));

            // The clear gave 186 exp; a failed play with one からかさ (14) down ends exactly on rank 2's 200.
            StartStage(game);
            Playing(game);
            game.Until(() =>
            {
                // The からかさ is found by its exp of 14. The check returns true once one is killed,
                // so only one dies.
                var kasa = Object.FindObjectsOfType<Enemy>().FirstOrDefault(e => e.Status.Exp == 14 && e.State.GetCurrentState() == Enemy.EnemyState.MOVE);
                kasa?.TakeDamage(kasa.Status.Hp);
                return kasa != null;
            }, "a からかさ");
            game.Until(() => State == GameState.CONTINUE_MODAL, "the continue", 120);
            game.Run("call ModalContinue.FaildStage");
            game.Until("failedImage");
            game.Run("call GameUIController.OnPushResult");
            var ranked = game.Until("buttonObj");
            Assert.Equal(200, GameManager.Instance.UserData.total_exp);
            Assert.Contains("currentLevelText [Text] text=\"二段\"", ranked);
        }

        [Fact]
        public void EnemiesThatReachMikoTakeHerLivesAndDecliningTheContinueFailsTheStage()
        {
            using var game = new TestGame();
            OpenStage(game);
            StartStage(game);
            var lives = new System.Collections.Generic.List<int>();
            game.Until(() => { lives.Add(Lives(game.Run("screen"))); return State == GameState.CONTINUE_MODAL; }, "the continue", 120);
            // Lives are sampled every frame, and the distinct values must run 3, 2, 1 before the
            // continue.
            Assert.Equal(new[] { 3, 2, 1 }, lives.Distinct().Take(3));
            Assert.Equal(0, Miko.Instance.hp);
            Assert.Contains("ModalContinue", game.Run("screen"));

            game.Run("call ModalContinue.FaildStage");
            game.Until("failedImage");
            Assert.Equal(GameState.RESULT_FAILED_PRODUCT, State);
            game.Run("call GameUIController.OnPushResult");
            // Declining the continue leads to the failed result with stamp sprite 0, and the clear
            // flag stays unset.
            game.Until("stampImage [Image] sprite=stampSprite[0]");
            Assert.False(ACPrefs.GetBool(PrefsType.STAGE_CLEAR, false, 1));
        }
    }
}
