/*
 * Checks the menu screen and what it leads to: the home status fields, the first-visit story with
 * its name prompt and tutorial, pending rewards and stage clouds, exp from tapping menu monsters,
 * and the story gallery. Each test builds a game through TestGame, often seeds server state in one
 * instance and then opens a second on the same data path to see what a relogin shows. Screen dumps
 * are plain text, so the helpers find values by searching them, and several waits poll until a
 * dump matches.
 */
using System.Linq;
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
            // Each page gets two clicks with a short wait after each: first the message area, then
            // the next button.
            for (int i = 0; i < pages; i++) game.Run("click btnNextText", "wait 0.05", "click btnNext", "wait 0.05");
        }

        /// <summary>Waits until the page's text is typed out and the next button is back.</summary>
        static string Typed(TestGame game, string text)
        {
            game.Until(text);
            // Returns the dump in which the next button has reappeared, so callers can check the
            // finished page.
            return game.Until("btnNext [Button]");
        }

        /// <summary>
        /// Cuts the dump from the first stage button's marker up to the second's, for example 80
        /// characters when the markers sit at 100 and 180; both markers must be present, with
        /// button[0] first.
        /// </summary>
        static string FirstStageButton(string screen) =>
            screen.Substring(screen.IndexOf("button[0]"), screen.IndexOf("button[1]") - screen.IndexOf("button[0]"));

        /// <summary>A user who has met enemy 1 (debug grant), logged in again: the book reward is pending.</summary>
        static TestGame MenuWithMetEnemy()
        {
            // The first instance is disposed before the second opens the same data path; the
            // returned game is left open and belongs to the caller.
            string dataPath;
            using (var first = new TestGame())
            {
                first.ToMenu();
                first.Request(cb => DebugApi.CallDebugGetDictionaryApi(false, 1, cb));
                dataPath = first.DataPath;
            }
            var game = new TestGame(dataPath);
            game.Relogin();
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
            // These pages lie between the second page and the name prompt; the last one is
            // finished with a single click so the input can appear.
            Next(game, 24);
            game.Run("click btnNextText");
            var screen = game.Until("ifUserName");
            Assert.Contains("text=\"それでは、あなたのお名前を教えてください。\"", screen);

            // The first name is one the game refuses: the input leaves the screen until the next
            // button is pressed and it comes back.
            game.Run("type ifUserName ばかもの", "click btnDecision");
            screen = Typed(game, "text=\"その名前は使用できません。\\n別の名前を入力してください。\"");
            Assert.DoesNotContain("ifUserName", screen);
            game.Run("click btnNext");
            game.Until("ifUserName");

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
            // With false, Until waits for the tutorial controller to leave the screen.
            game.Until("TutorialController", false);

            // The second instance shares the data path, so the name must come back and neither the
            // story nor the tutorial may start again; the one-second wait gives them time to
            // appear if they were going to.
            using var again = new TestGame(game.DataPath);
            again.Relogin();
            screen = again.Run("wait 1", "screen");
            Assert.Contains("userName [Text] text=\"さくら\"", screen);
            Assert.DoesNotContain("StoryController", screen);
            Assert.DoesNotContain("TutorialController", screen);
        }

        [Fact]
        public void PendingRewardsAreListedAndTheStageButtonsComeAfterTheModalCloses()
        {
            using var game = MenuWithMetEnemy();
            var screen = game.Until("あやかし図鑑");
            Assert.Contains("imgReleaseBook", screen);
            // While the reward modal is open the first stage button still carries its cloud.
            Assert.Contains("cloud", FirstStageButton(screen));

            game.Run("call ModalReward.DestroyModal");
            string close = null;
            // The lambda assigns each dump to close, so after the wait close holds the dump that
            // met the condition.
            game.Until(() => !FirstStageButton(close = game.Run("screen")).Contains("cloud"), "the first map without its cloud");
            // Only the first map loses its cloud; everything from the second stage button on still
            // shows one.
            Assert.Contains("cloud", close.Substring(close.IndexOf("button[1]")));

            using var again = new TestGame(game.DataPath);
            again.Relogin();
            Assert.DoesNotContain("ModalReward", again.Run("wait 1", "screen"));
        }

        /// <summary>
        /// Reads the number in the nextExp text; with no match the group value is empty and
        /// int.Parse throws.
        /// </summary>
        static int Left(string screen) => int.Parse(Regex.Match(screen, "nextExp \\[Text\\] text=\"あと(\\d+)\"").Groups[1].Value);

        [Fact]
        public void TappingTwoMenuMonstersInOneVisitGainsExpForEach()
        {
            using var game = MenuWithMetEnemy();
            game.Run("call ModalReward.DestroyModal");
            // The menu places one to four monsters: visits until two came.
            var monsters = new MenuEnemy[0];
            // Up to ten visits; every visit after the first goes to the config screen and back so
            // the menu places its monsters again, and only active ones count.
            for (int i = 0; i < 10 && monsters.Length < 2; i++)
            {
                if (i > 0)
                {
                    ConfigTests.Config(game);
                    game.Run("call ConfigController.OnPushBackMenu");
                    game.Until(TestGame.Any<MenuController>, "the menu");
                }
                monsters = UnityEngine.Object.FindObjectsOfType<MenuEnemy>().Where(m => m.gameObject.activeInHierarchy).ToArray();
            }
            Assert.Contains("sprite=enemyImage[0]", game.Run("wait 1", "screen"));
            // 200 is the exp left on the home screen of a new user, as the home test asserts.
            int left = 200;
            foreach (var monster in monsters.Take(2))
            {
                game.Run("click " + monster.name);
                // The wait needs both the exp popup and a smaller remaining value; the popup must
                // show the drop, so 200 going to 185 means it reads 15.
                var screen = game.Until(s => s.Contains("txtEnemyExp(Clone)") && Left(s) < left, "exp from " + monster.name);
                Assert.Contains("txtEnemyExp(Clone) [Text] text=\"" + (left - Left(screen)) + "\"", screen);
                left = Left(screen);
                game.Until("txtEnemyExp(Clone)", false);
                // The monster's enemy child must be hidden before the next one is tapped.
                game.Until(() => !monster.transform.Find("enemy").gameObject.activeSelf, monster.name + " faded away");
            }
        }

        [Fact]
        public void TheGalleryListsTheReadStoriesByTitleAndEachReplaysFromItsFirstPage()
        {
            string dataPath;
            using (var first = new TestGame())
            {
                first.ToMenu();
                // Three stories are marked read; only the last call goes through Request with a
                // callback.
                Api.CallNovelReadEndApi(200);
                Api.CallNovelReadEndApi(1);
                first.Request(cb => Api.CallNovelReadEndApi(104, cb));
                dataPath = first.DataPath;
            }
            using var game = new TestGame(dataPath);
            game.Relogin();
            game.Run("call MenuController.OnPushGallery");
            var screen = game.Until("text=\"はじめての修行\"");
            Assert.Contains("text=\"弓巫女学園へようこそ\"", screen);
            Assert.Contains("text=\"ステージ5クリアで解放\"", screen);

            // The cloned entry at index 0 and the template entry are each opened; the title is
            // shown between dashes and the first page must appear.
            foreach (var (content, title, page) in new[] { ("objGalleryContent(Clone)@0", "はじめての修行", "はじめての修行、おつかれさまでした！"),
                ("objGalleryContent", "弓巫女学園へようこそ", "ここは弓巫女学園。妖を祓う巫女を育てる学び舎です。") })
            {
                game.Run("click " + content);
                Assert.Contains("txtTitle [Text] text=\"-" + title + "-\"", game.Until("text=\"" + page + "\""));
                game.Until("btnSkip [Button]");
                // Skipping opens a prompt answered with btnYes, and the story must close before
                // the next entry is clicked.
                Assert.Contains("ストーリーを終了しますか？", game.Run("click btnSkip", "wait 0.5", "screen"));
                game.Run("click btnYes");
                game.Until("StoryController", false);
            }
        }
    }
}
