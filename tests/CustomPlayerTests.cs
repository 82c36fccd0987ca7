using TALLENEX.Debug;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class CustomPlayerTests
    {
        /// <summary>Test setup: the server's debug grants (admin/debug/*) through the client's DebugApi.</summary>
        static void Grant(TestGame game, int id)
        {
            DebugApi.CallDebugGetAchievementApi(false, id);
            DebugApi.CallDebugGetShikigamiApi(false, id);
            DebugApi.CallDebugGetBowApi(false, id);
            game.Run("wait 0.5");
        }

        /// <summary>Runs frames until the screen shows what the server's answer leads to (at most 5 s), and returns it.</summary>
        static string ScreenWhen(TestGame game, System.Func<string, bool> answered)
        {
            var screen = game.Run("wait 0.1", "screen");
            for (int i = 0; i < 50 && !answered(screen); i++) screen = game.Run("wait 0.1", "screen");
            return screen;
        }

        static string Open(TestGame game)
        {
            return game.Run("call MenuController.OnPushCustomPlayer", "wait 2", "screen");
        }

        [Fact]
        public void EquippingTheSecondTitleShikigamiAndBowSavesThemForTheMenuAndTheNextLogin()
        {
            string dataPath;
            using (var game = new TestGame())
            {
                dataPath = game.DataPath;
                game.ToMenu();
                Grant(game, 2);
                DebugApi.CallDebuGetStageApi(false, 20);
                var top = Open(game);
                Assert.Contains("dataText[1] [Text] text=\"見習い巫女\"", top);
                Assert.Contains("Tutorial(Clone)", top);
                var equipped = game.Run(
                    "call CustomPlayerController.OnPushChangePage 1", "wait 0.8", "call AchievementPage.SetModal 1", "wait 0.5",
                    "call ModalAchievement.ChangeAchivement", "wait 0.5", "call CustomPlayerController.OnPushChangePage 0", "wait 0.8",
                    "call CustomPlayerController.OnPushChangePage 2", "wait 0.8", "call ShikigamiPage.SetModal 1", "wait 0.5",
                    "call ModalCustomDetails.ChangeData", "wait 0.5", "call CustomPlayerController.OnPushChangePage 0", "wait 0.8",
                    "call CustomPlayerController.OnPushChangePage 3", "wait 0.8", "call BowPage.SetModal 1", "wait 0.5",
                    "call ModalCustomBow.ChangeData", "wait 0.5", "call CustomPlayerController.OnPushChangePage 0", "wait 0.8", "screen");
                Assert.Contains("dataText[1] [Text] text=\"竹林の守り手\"", equipped);
                Assert.Contains("dataText[2] [Text] text=\"水鯉\"", equipped);
                Assert.Contains("dataText[3] [Text] text=\"散華の弓\"", equipped);
                var menu = game.Run("call CustomPlayerController.OnPushBack", "wait 2", "screen");
                Assert.Equal("scene_Menu", SceneManager.GetActiveScene().name);
                Assert.Contains("achieve [Text] text=\"竹林の守り手\"", menu);
            }
            using (var again = new TestGame(dataPath))
            {
                var menu = again.Run("wait 5", "call TitleController.TapStart", "wait 3", "screen");
                Assert.Contains("achieve [Text] text=\"竹林の守り手\"", menu);
                var top = Open(again);
                Assert.Contains("dataText[2] [Text] text=\"水鯉\"", top);
                Assert.Contains("dataText[3] [Text] text=\"散華の弓\"", top);
                Assert.Contains("imgOpeningIconBow", top);
                var dress = again.Run("call CustomPlayerController.OnPushChangePage 3", "wait 0.7", "call CustomPlayerController.OnPushChangePage 0",
                    "wait 0.7", "click btnChangeMikoDress", "wait 0.5", "screen", "call CustomPlayerController.OnPushBack", "wait 2");
                Assert.DoesNotContain("imgOpeningIconBow", dress);
                Assert.Contains("imgOpeningIconShikigami", dress);
                Assert.Contains("aniNomal", dress);
                Assert.Equal(1, GameManager.Instance.UserData.dress_type);
            }
        }

        [Fact]
        public void ARenameToAnEmptyOrRefusedNameShowsTheServersMessageAndKeepsTheOldName()
        {
            using var game = new TestGame();
            game.ToMenu();
            Open(game);
            const string newName = "userName [Text] text=\"みこ\"", tooShort = "errorMessage [Text] text=\"名前は1〜10文字で入力してください。\"",
                ngWord = "errorMessage [Text] text=\"使用できない言葉が含まれています。\"";
            game.Run("call CustomPlayerController.OnPushChangeUserName", "wait 0.5", "type inputField みこ", "call ModalUserName.SaveText");
            var renamed = ScreenWhen(game, s => s.Contains(newName) && !s.Contains("ModalUserName"));
            Assert.Contains(newName, renamed);
            Assert.DoesNotContain("ModalUserName", renamed);

            game.Run("call CustomPlayerController.OnPushChangeUserName", "wait 0.5", "type inputField  ", "call ModalUserName.SaveText");
            Assert.Contains(tooShort, ScreenWhen(game, s => s.Contains(tooShort)));
            game.Run("call ModalUserName.OnValueChanged", "type inputField admin", "call ModalUserName.SaveText");
            var refused = ScreenWhen(game, s => s.Contains(ngWord));
            Assert.Contains(ngWord, refused);
            Assert.Contains(newName, refused);
            Assert.Equal("みこ", GameManager.Instance.UserData.name);
        }

        [Fact]
        public void ALockedHintBowShowsItsHintOnlyAfterTheAdAndOtherLockedBowsOfferNoAd()
        {
            using var game = new TestGame();
            game.ToMenu();
            Open(game);
            var plain = game.Run("call CustomPlayerController.OnPushChangePage 3", "wait 0.8", "call BowPage.SetModal 2", "wait 0.5", "screen");
            Assert.Contains("破魔の弓", plain);
            Assert.DoesNotContain("cangeButton", plain);
            Assert.Contains("compRateText [Text] text=\"25%\"", plain);
            var offer = game.Run("call ModalCustomBow.Cancel", "wait 0.5", "call BowPage.SetModal 3", "wait 0.5", "screen");
            Assert.Contains("広告を見る", offer);
            Assert.DoesNotContain("手に入れる方法はひみつ", offer);
            var hint = game.Run("call ModalCustomBow.ChangeData", "wait 1", "screen");
            Assert.Contains("fraverText [Text] text=\"続けざまに矢を放てる弓。手に入れる方法はひみつ。\"", hint);
            Assert.Contains("The ad was successfully shown.", hint);
        }
    }
}
