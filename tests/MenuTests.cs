using System.Text.RegularExpressions;
using TALLENEX.Debug;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>The page being typed is finished by the message area, then the next button turns it.</summary>
        static void Next(TestGame game, int pages)
        {
            for (int i = 0; i < pages; i++) game.Run("click btnNextText", "wait 0.05", "click btnNext", "wait 0.05");
        }

        /// <summary>Runs frames until the screen shows (or no longer shows) the text; returns that screen.</summary>
        static string Until(TestGame game, string text, bool shown = true, double seconds = 10)
        {
            var screen = game.Run("screen");
            for (double t = 0; t < seconds && screen.Contains(text) != shown; t += 0.1) screen = game.Run("wait 0.1", "screen");
            Assert.True(screen.Contains(text) == shown, (shown ? "never shown: " : "still shown: ") + text);
            return screen;
        }

        /// <summary>Waits until the page's text is typed out and the next button is back.</summary>
        static string Typed(TestGame game, string text)
        {
            Until(game, text);
            return Until(game, "btnNext [Button]");
        }

        static string FirstStageButton(string screen) =>
            screen.Substring(screen.IndexOf("button[0]"), screen.IndexOf("button[1]") - screen.IndexOf("button[0]"));

        static string Relogin(TestGame game) => game.Run("wait 5", "call TitleController.TapStart", "wait 3");

        /// <summary>A user who has met enemy 1 (debug grant), logged in again: the book reward is pending.</summary>
        static TestGame MenuWithMetEnemy()
        {
            string dataPath;
            using (var first = new TestGame())
            {
                first.ToMenu();
                DebugApi.CallDebugGetDictionaryApi(false, 1);
                first.Run("wait 0.5");
                dataPath = first.DataPath;
            }
            var game = new TestGame(dataPath);
            Relogin(game);
            return game;
        }

        [Fact]
        public void HomeShowsRankInKanjiTheEquippedTitleAndTheExpLeft()
        {
            using var game = new TestGame();
            game.ToMenu();
            var screen = game.Run("screen");
            Assert.Contains("level [Text] text=\"一\"", screen);
            Assert.Contains("achieve [Text] text=\"見習い巫女\"", screen);
            Assert.Contains("nextExp [Text] text=\"あと200\"", screen);
        }

        [Fact]
        public void FirstVisitPlaysTheStoryAsksTheNameThenTheTutorialAndNeitherAgain()
        {
            using var game = new TestGame();
            game.ToMenu();
            Typed(game, "text=\"ここは弓巫女学園。妖を祓う巫女を育てる学び舎です。\"");
            game.Run("click btnNext");
            Typed(game, "text=\"この世界では、人の心のすきまから<color=red>妖</color>が生まれます。\"");

            game.Run("click btnNext");
            Next(game, 24);
            game.Run("click btnNextText");
            var screen = Until(game, "ifUserName");
            Assert.Contains("text=\"それでは、あなたのお名前を教えてください。\"", screen);

            game.Run("type ifUserName ばかもの", "click btnDecision");
            screen = Typed(game, "text=\"その名前は使用できません。\\n別の名前を入力してください。\"");
            Assert.DoesNotContain("ifUserName", screen);
            game.Run("click btnNext");
            Until(game, "ifUserName");

            game.Run("type ifUserName さくら", "click btnDecision");
            screen = Typed(game, "すてきなお名前ですね！ あらためて、ようこそ弓巫女学園へ。\"");
            Assert.Contains("userName [Text] text=\"さくら\"", screen);

            game.Run("click btnNext");
            Next(game, 2);
            screen = Typed(game, "text=\"ここは修行場です。まずは弓の使い方を覚えましょう。\"");
            Assert.DoesNotContain("StoryController", screen);
            Assert.Contains("txtTitle [Text] text=\"修行のはじまり\"", screen);
            game.Run("click btnNext");
            Next(game, 2);
            Until(game, "TutorialController", false);

            using var again = new TestGame(game.DataPath);
            screen = Relogin(again) + again.Run("screen");
            Assert.Contains("MenuController", screen);
            Assert.Contains("userName [Text] text=\"さくら\"", screen);
            Assert.DoesNotContain("StoryController", screen);
            Assert.DoesNotContain("TutorialController", screen);
        }

        [Fact]
        public void PendingRewardsAreListedAndTheStageButtonsComeAfterTheModalCloses()
        {
            using var game = MenuWithMetEnemy();
            var screen = game.Run("screen");
            Assert.Contains("あやかし図鑑", screen);
            Assert.Contains("imgReleaseBook", screen);
            Assert.Contains("cloud", FirstStageButton(screen));

            game.Run("call ModalReward.DestroyModal");
            Until(game, "ModalReward", false);
            var close = game.Run("wait 0.7", "screen");
            Assert.DoesNotContain("cloud", FirstStageButton(close));
            Assert.Contains("cloud", close.Substring(close.IndexOf("button[1]")));

            using var again = new TestGame(game.DataPath);
            Assert.DoesNotContain("ModalReward", Relogin(again) + again.Run("screen"));
        }

        [Fact]
        public void TappingAMenuMonsterGainsExpAndLowersTheExpLeft()
        {
            using var game = MenuWithMetEnemy();
            var screen = game.Run("screen");
            Assert.Contains("sprite=enemyImage[0]", screen);
            game.Run("call MenuEnemy.OnPushEnemy");
            var output = Until(game, "txtEnemyExp(Clone)");
            var left = int.Parse(Regex.Match(output, "nextExp \\[Text\\] text=\"あと(\\d+)\"").Groups[1].Value);
            Assert.InRange(left, 190, 199);
            Assert.Contains("txtEnemyExp(Clone) [Text] text=\"" + (200 - left) + "\"", output);
        }

        [Fact]
        public void TheGalleryListsTheReadStoryByTitleAndReplaysIt()
        {
            string dataPath;
            using (var first = new TestGame())
            {
                first.ToMenu();
                Api.CallNovelReadEndApi(200);
                Api.CallNovelReadEndApi(1);
                first.Run("wait 0.5");
                dataPath = first.DataPath;
            }
            using var game = new TestGame(dataPath);
            Relogin(game);
            var screen = game.Run("call MenuController.OnPushGallery", "wait 1", "screen");
            Assert.Contains("text=\"弓巫女学園へようこそ\"", screen);
            Assert.Contains("text=\"ステージ1クリアで解放\"", screen);

            game.Run("click objGalleryContent");
            var replay = Until(game, "text=\"ここは弓巫女学園。妖を祓う巫女を育てる学び舎です。\"");
            Assert.Contains("txtTitle [Text] text=\"-弓巫女学園へようこそ-\"", replay);

            var skip = game.Run("click btnSkip", "wait 0.5", "screen");
            Assert.Contains("ストーリーを終了しますか？", skip);
            game.Run("click btnYes");
            Until(game, "StoryController", false);
        }
    }
}
