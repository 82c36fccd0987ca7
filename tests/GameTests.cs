using System.IO;
using System.Linq;
using TALLENEX.Prefs;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class GameTests
    {
        /// <summary>In the menu with the first story and the training, operation and result tutorials read: the stage modal of map 1 (or the given map button), difficulty 1.</summary>
        internal static string OpenStage(TestGame game, int map = 0)
        {
            game.ToMenu();
            Api.CallNovelReadEndApi(200);
            Api.CallNovelReadEndApi(1);
            Api.CallNovelReadEndApi(2);
            Api.CallNovelReadEndApi(3);
            return game.Run("wait 0.5", "call MenuController.OnPushStage " + map, "wait 0.5", "screen");
        }

        internal static string StartStage(TestGame game, int difficulty = 0) =>
            game.Run("call ModalStage.SetStageDifficulty " + difficulty, "call ModalStage.OnPushStageStart", "wait 3", "screen");

        internal static GameState State => GameController.Instance.gameState.GetCurrentState();

        /// <summary>A drag from the right of Miko back along the aim (gravity allowed for) toward target, held hold seconds.</summary>
        internal static void Shoot(TestGame game, Vector2 target, float hold = 0.3f)
        {
            Vector2 from = Miko.Instance.transform.position + new Vector3(1.5f, 1f);
            float dx = target.x - from.x, dy = target.y - from.y, angle = Mathf.Atan2(dy, dx);
            for (int i = 0; i < 4; i++) { float t = dx / (40 * Mathf.Cos(angle)); angle = Mathf.Atan2(dy + 4.905f * t * t, dx); }
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            string end = string.Format(inv, "{0} {1}", 1200 - 405 * Mathf.Cos(angle), 540 - 405 * Mathf.Sin(angle));
            game.Run("touch began 1200 540", "wait 0.05", "touch moved " + end, "wait " + hold.ToString(inv), "touch ended " + end, "wait 0.5");
        }

        static AudioSource Bgm => Object.FindObjectsOfType<AudioSource>().First(a => a.name == "asBGM");

        [Fact]
        public void StageStartShowsTheOpenedDifficultiesThenLoadsTheGameWithItsBundledSounds()
        {
            using var game = new TestGame();
            ACPrefs.SetBool(PrefsType.STAGE_CLEAR, true, 1);
            var modal = OpenStage(game);
            Assert.Contains("difficultyButton[0]", modal);
            Assert.DoesNotContain("difficultyButton[1]", modal);
            Assert.Contains("flower", modal);
            Assert.Contains("難易度：初伝", modal);

            var output = StartStage(game);
            Assert.Contains("[scene] scene_LoadGame", output);
            Assert.Contains("[scene] scene_Game", output);
            Assert.Contains("background [Image] sprite=haikei_1_back", output);
            Assert.True(Bgm.isPlaying);
            Assert.Equal("BGM_scene_Game", Bgm.clip.name);
        }

        [Fact]
        public void AFailedSoundDownloadShowsTheErrorAndOkReturnsToTheTitle()
        {
            using var game = new TestGame();
            var bundle = Path.Combine(System.AppContext.BaseDirectory, "data/cdn/Assets/Android/Sounds/scene_Game/bundle_voice");
            File.Move(bundle, bundle + ".away", true);
            try
            {
                OpenStage(game);
                var output = StartStage(game);
                Assert.Equal("scene_LoadGame", SceneManager.GetActiveScene().name);
                Assert.Contains("ModalNetworkError", output);
                Assert.Contains("エラーコード:404", output);
            }
            finally
            {
                File.Move(bundle + ".away", bundle, true);
            }
            game.Run("call ModalNetworkError.OnPushOkButtonDown", "wait 1.5");
            Assert.Equal("scene_Title", SceneManager.GetActiveScene().name);
        }
    
        [Fact]
        public void AStagePlayedToAClearScoresTheKillsShowsTheServersResultOpensTheNextStageAndTheBookOpensTheKilledKinds()
        {
            using var game = new TestGame();
            OpenStage(game);
            StartStage(game);
            for (int i = 0; i < 50 && State != GameState.GAME_PLAYING; i++) game.Run("wait 0.1");
            Shoot(game, new Vector2(10, 0), 1.3f);
            Assert.Equal(1, GameController.Instance.gameScore.ArrowAttackCount);
            for (int k = 0; k < 90 && State == GameState.GAME_PLAYING; k++)
            {
                var enemy = Object.FindObjectsOfType<Enemy>().Where(e => e.State.GetCurrentState() == Enemy.EnemyState.MOVE || e.State.GetCurrentState() == Enemy.EnemyState.WAIT)
                    .OrderBy(e => e.transform.position.x).FirstOrDefault();
                if (enemy == null) game.Run("wait 0.3");
                else Shoot(game, enemy.transform.position + new Vector3(-1.5f, 0));
            }
            Assert.Equal(GameState.RESULT_CLEAR_PRODUCT, State);
            var score = GameController.Instance.gameScore;
            var kills = score.EnemyDethCount;
            Assert.Equal(14, kills.Sum());
            Assert.Equal(kills.Select((n, i) => n * (int)(Master.Enemy.Instance.GetEnemy(i + 1).Exp * 4.5f)).Sum(), GameController.Instance.totalScore);
            Assert.Contains("clearImage", game.Run("wait 1", "screen"));

            var result = game.Run("call GameUIController.OnPushResult", "wait 4", "screen");
            for (int i = 0; i < 40 && !result.Contains("buttonObj"); i++) result = game.Run("wait 0.2", "screen");
            Assert.Equal(GameController.Instance.totalScore, GameController.Instance.gameUIController.ResultData.BaseScore);
            Assert.Contains("ModalResult", result);
            Assert.Contains("comment [Text] text=\"", result);
            Assert.True(ACPrefs.GetBool(PrefsType.STAGE_CLEAR, false, 1));

            var menu = game.Run("call ModalResult.OnPushBack", "wait 3", "screen");
            Assert.Contains("[scene] scene_Menu", menu);
            Assert.Contains("難易度", menu);
            game.Run("call ModalReward.DestroyModal", "wait 1");

            // The enemy book opens exactly the kinds killed in the stage.
            var book = game.Run("call MenuController.OnPushEnemyBook", "wait 3.5", "screen");
            var killed = kills.Select((n, i) => (n, id: i + 1)).Where(k => k.n > 0).ToArray();
            Assert.Equal(killed.Length, book.Split("nameBase [Image]").Length - 1);
            foreach (var k in killed) Assert.Contains("buttonName [Text] text=\"" + Master.Enemy.Instance.GetEnemy(k.id).Name + "\"", book);
            Assert.Contains("difficultyButton[1]", game.Run("call EnemyBookController.OnPushBack", "wait 2.5", "call MenuController.OnPushStage 0", "wait 0.5", "screen"));
        }

        [Fact]
        public void EnemiesThatReachMikoTakeHerLivesAndDecliningTheContinueFailsTheStage()
        {
            using var game = new TestGame();
            OpenStage(game);
            StartStage(game);
            for (int i = 0; i < 40 && State != GameState.CONTINUE_MODAL; i++) game.Run("wait 1");
            Assert.Equal(0, Miko.Instance.hp);
            Assert.Contains("ModalContinue", game.Run("screen"));

            Assert.Contains("failedImage", game.Run("call ModalContinue.FaildStage", "wait 1.5", "screen"));
            Assert.Equal(GameState.RESULT_FAILED_PRODUCT, State);
            var result = game.Run("call GameUIController.OnPushResult", "wait 4", "screen");
            Assert.Contains("stampImage [Image] sprite=stampSprite[0]", result);
            Assert.False(ACPrefs.GetBool(PrefsType.STAGE_CLEAR, false, 1));
        }
    }
}
