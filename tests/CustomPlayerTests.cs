/*
 * Tests the customise screen. They cover equipping a title, shikigami and bow through their
 * buttons and keeping them across a relogin, a refused rename that keeps the old name, and a hint
 * bow that reveals its hint after an ad. Open, Page, Press and Back are all built on Retry, which
 * keeps repeating a command until a screen dump satisfies a predicate. Page recognises the current
 * page by a line starting with the page's name followed by " [", and Pages lists the pages in
 * button order.
 */
using System;
using System.Linq;
using TALLENEX.Debug;
using Xunit;

namespace Tests
{
    public class CustomPlayerTests
    {
        /// <summary>Test setup: the server's debug grants (admin/debug/*) through the client's DebugApi.</summary>
        static void Grant(TestGame game, int id)
        {
            // Only the bow grant goes through Request, which waits for its callback. The other two
            // grants are sent without one.
            DebugApi.CallDebugGetAchievementApi(false, id);
            DebugApi.CallDebugGetShikigamiApi(false, id);
            game.Request(cb => DebugApi.CallDebugGetBowApi(false, id, cb));
        }

        static readonly string[] Pages = { "TopPage", "AchievementPage", "ShikigamiPage", "BowPage" };

        /// <summary>The customise screen from the menu, its tutorial read.</summary>
        static string Open(TestGame game)
        {
            game.Run("call MenuController.OnPushCustomPlayer");
            return game.ReadTutorial();
        }

        /// <summary>Gives the command (again while Miko's motion or a fade holds it) until the screen shows its result.</summary>
        static string Retry(TestGame game, string command, Func<string, bool> done, string what) => game.Until(s =>
        {
            // The command is sent only while the screen still falls short. The same dump is
            // checked again, so a command sent in this round is seen at the next poll.
            if (!done(s)) game.Run(command);
            return done(s);
        }, what);

        /// <summary>Turns to the page until only it is shown.</summary>
        static string Page(TestGame game, int page) => Retry(game, "call CustomPlayerController.OnPushChangePage " + page,
            s => Pages.All(p => s.Contains("\n" + p + " [") == (p == Pages[page])), Pages[page]);

        /// <summary>Back to the menu; returns the menu's screen.</summary>
        static string Back(TestGame game) => Retry(game, "call CustomPlayerController.OnPushBack", s => s.Contains("MenuController"), "the menu");

        /// <summary>Presses the item until its modal shows.</summary>
        static string Press(TestGame game, string item, string modal) => Retry(game, "click " + item, s => s.Contains(modal), modal);

        [Fact]
        public void EquippingTheSecondTitleShikigamiAndBowByTheirButtonsSavesThemForTheMenuAndTheNextLogin()
        {
            string dataPath;
            using (var game = new TestGame())
            {
                dataPath = game.DataPath;
                game.ToMenu();
                Grant(game, 2);
                // The stage 20 grant is waited for like the bow grant.
                game.Request(cb => DebugApi.CallDebuGetStageApi(false, 20, cb));
                // Before any change, the first title slot shows the default title.
                Assert.Contains("dataText[1] [Text] text=\"見習い巫女\"", Open(game));
                Page(game, 1);
                var locked = Press(game, "CustomButton(Clone)@2", "ModalAchievement(Clone)");
                Assert.Contains("achieveName [Text] text=\"沼の鎮め手\"", locked);
                // Only the text from the modal onward is searched, so buttons elsewhere on the
                // screen do not count. A locked title's modal has no button.
                Assert.DoesNotContain("    button [Button]", locked.Substring(locked.IndexOf("ModalAchievement(Clone)")));
                game.Run("call ModalAchievement.Cancel");
                game.Until("ModalAchievement(Clone)", false);
                Press(game, "CustomButton(Clone)@1", "ModalAchievement(Clone)");
                game.Run("call ModalAchievement.ChangeAchivement");
                game.Until("ModalAchievement(Clone)", false);
                // Each change returns to the top page first, then turns to the next page.
                Page(game, 0);
                Page(game, 2);
                Press(game, "button[1]", "ModalCustomDetails(Clone)");
                game.Run("call ModalCustomDetails.ChangeData");
                game.Until("ModalCustomDetails(Clone)", false);
                Page(game, 0);
                Page(game, 3);
                Press(game, "button[1]", "ModalCustomBow(Clone)");
                game.Run("call ModalCustomBow.ChangeData");
                game.Until("ModalCustomBow(Clone)", false);
                var equipped = Page(game, 0);
                // The top page shows the title, shikigami and bow in dataText slots 1, 2 and 3.
                Assert.Contains("dataText[1] [Text] text=\"竹林の守り手\"", equipped);
                Assert.Contains("dataText[2] [Text] text=\"水鯉\"", equipped);
                Assert.Contains("dataText[3] [Text] text=\"散華の弓\"", equipped);
                Assert.Contains("achieve [Text] text=\"竹林の守り手\"", Back(game));
            }
            using (var again = new TestGame(dataPath))
            {
                again.Relogin();
                Assert.Contains("achieve [Text] text=\"竹林の守り手\"", again.Run("wait 0.5", "screen"));
                again.Run("call MenuController.OnPushCustomPlayer");
                var top = again.Until("dataText[2] [Text] text=\"水鯉\"");
                Assert.Contains("dataText[3] [Text] text=\"散華の弓\"", top);
                Assert.Contains("imgOpeningIconBow", top);
                Page(again, 3);
                Page(again, 0);
                // The dress button swaps the opening icon from the bow to the shikigami, and after
                // going back the user's dress_type is 1.
                var dress = again.Run("click btnChangeMikoDress", "wait 0.5", "screen");
                Assert.DoesNotContain("imgOpeningIconBow", dress);
                Assert.Contains("imgOpeningIconShikigami", dress);
                Assert.Contains("aniNomal", dress);
                Back(again);
                Assert.Equal(1, GameManager.Instance.UserData.dress_type);
            }
        }

        [Fact]
        public void ARefusedRenameShowsTheServersMessageAndKeepsTheOldNameThenATypedGoodNameIsSaved()
        {
            using var game = new TestGame();
            game.ToMenu();
            Open(game);
            const string ngWord = "errorMessage [Text] text=\"使用できない言葉が含まれています。\"";
            game.Run("call CustomPlayerController.OnPushChangeUserName", "wait 0.5", "type inputField みこ", "call ModalUserName.SaveText");
            Assert.Contains("userName [Text] text=\"みこ\"", game.Until("ModalUserName", false));

            // The server refuses "admin". The error message appears while both the screen and the
            // saved user data keep the old name.
            game.Run("call CustomPlayerController.OnPushChangeUserName", "wait 0.5", "type inputField admin", "call ModalUserName.SaveText");
            Assert.Contains("userName [Text] text=\"みこ\"", game.Until(ngWord));
            Assert.Equal("みこ", GameManager.Instance.UserData.name);

            // After a refusal the name modal stays open, so a new name is typed straight into it.
            game.Run("type inputField さくら", "call ModalUserName.SaveText");
            Assert.Contains("userName [Text] text=\"さくら\"", game.Until("ModalUserName", false));
            Assert.Contains("userName [Text] text=\"さくら\"", Back(game));
        }

        [Fact]
        public void ALockedHintBowShowsItsHintOnlyAfterTheAdAndOtherLockedBowsOfferNoAd()
        {
            using var game = new TestGame();
            game.ToMenu();
            Open(game);
            Page(game, 3);
            var plain = Press(game, "button[2]", "ModalCustomBow(Clone)");
            Assert.Contains("破魔の弓", plain);
            // A plain locked bow shows no change button and a 25% completion rate.
            Assert.DoesNotContain("cangeButton", plain);
            Assert.Contains("compRateText [Text] text=\"25%\"", plain);
            game.Run("call ModalCustomBow.Cancel");
            game.Until("ModalCustomBow(Clone)", false);
            var offer = Press(game, "button[3]", "ModalCustomBow(Clone)");
            Assert.Contains("広告を見る", offer);
            // The hint stays hidden until ChangeData plays the ad, and the ad is confirmed by its
            // log line.
            Assert.DoesNotContain("手に入れる方法はひみつ", offer);
            game.Run("call ModalCustomBow.ChangeData");
            game.Until("fraverText [Text] text=\"続けざまに矢を放てる弓。手に入れる方法はひみつ。\"");
            Assert.Contains("The ad was successfully shown.", game.Output.ToString());
        }
    }
}
