/*
 * Tests the settings screen reached from the menu. They cover audio volumes that persist when
 * saved and revert when not, the credits, terms and help pages, and cache deletion at the title
 * followed by a fresh login on the same data path. Served reads the first line of a text file from
 * the test's copy of the CDN, which the tests then wait to see on screen.
 */
using System;
using System.IO;
using Xunit;
using AudioType = AudioManager.AudioType;

namespace Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// Only the first line is taken, which is enough to show that the served file reached the
        /// screen.
        /// </summary>
        static string Served(string file) =>
            File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "data", "cdn", "Assets", "Android", "Text", file))[0];

        /// <summary>The settings screen from the menu, once it is up.</summary>
        internal static void Config(TestGame game)
        {
            game.Run("call MenuController.OnPushConfig");
            game.Until(TestGame.Any<ConfigController>, "the settings");
            game.Run("wait 0.5");
        }

        [Fact]
        public void SavedVolumesSurviveARestartAndUnsavedOnesAreUndoneOnClose()
        {
            string dataPath;
            using (var game = new TestGame())
            {
                dataPath = game.DataPath;
                game.ToMenu();
                Config(game);
                // Sliders at 3, 5 and 8 are saved. The audio modal is then reopened and the BGM
                // slider moved to 9 without saving.
                var set = game.Run("call ConfigController.OnPushSoudMenu", "wait 0.5",
                    "slide bgmVolume 3", "slide seVolume 5", "slide voiceVolume 8", "screen",
                    "call ModalAudioConfig.OnPlayeSEButtonDown", "call ModalAudioConfig.OnPlayVoiceButtonDown", "call ModalAudioConfig.OnSaveButtonDown", "wait 0.5",
                    "call ConfigController.OnPushSoudMenu", "wait 0.5", "slide bgmVolume 9");
                // The BGM slider's label reads 30% for the value 3.
                Assert.Contains("text=\"30%\"", set);
                Assert.DoesNotContain("failed", set);
                // A moved slider takes effect at once, so 9 becomes 0.9 before any save. The last
                // argument sets the precision to three decimals.
                Assert.Equal(0.9f, AudioManager.Instance.GetVolume(AudioType.BGM), 3);
                game.Run("call ModalAudioConfig.OnCloseButtonDown", "wait 0.5");
                // Closing without saving restores the saved 0.3.
                Assert.Equal(0.3f, AudioManager.Instance.GetVolume(AudioType.BGM), 3);
            }

            // A new session on the same data path must load the saved values: 3, 5 and 8 become
            // 0.3, 0.5 and 0.8.
            using var again = new TestGame(dataPath);
            again.Run("wait 0.1");
            Assert.Equal(0.3f, AudioManager.Instance.GetVolume(AudioType.BGM), 3);
            Assert.Equal(0.5f, AudioManager.Instance.GetVolume(AudioType.SE), 3);
            Assert.Equal(0.8f, AudioManager.Instance.GetVolume(AudioType.Voice), 3);
        }

        [Fact]
        public void CreditsTermsAndHelpAnswersShowThenBackToTheMenu()
        {
            using var game = new TestGame();
            game.ToMenu();
            Config(game);
            // Sentence 1 is the credits and sentence 0 the terms, as the Served files show.
            game.Run("call ConfigController.OnPushSectence 1");
            Assert.Contains("titleText [Text] text=\"クレジット\"", game.Until(Served("credit.txt")));
            game.Run("call ModalScrollSentence.Cancel", "wait 0.5", "call ConfigController.OnPushSectence 0");
            game.Until(Served("contract.txt"));
            game.Run("call ModalScrollSentence.Cancel", "wait 0.5", "call ConfigController.OnPushHelp", "wait 0.5", "call ModalHelp.ChangeAnswerPage 1");
            // Waiting for "buttonName" to disappear means the answer page has replaced the list of
            // questions.
            Assert.Contains("answerText [Text] text=\"設定の「サウンド」", game.Until("buttonName", false));
            game.Run("call ModalHelp.BackPage");
            Assert.Contains("buttonName [Text] text=\"音量を変えたい\"", game.Until("answerText", false));
            game.Run("call ConfigController.OnPushBackMenu");
            game.Until(TestGame.Any<MenuController>, "the menu");
        }

        [Fact]
        public void CacheDeletionAtTheTitleKeepsTheUserSoTheNextLoginOnlyDownloadsTheMasterAgain()
        {
            string dataPath;
            using (var game = new TestGame())
            {
                dataPath = game.DataPath;
                game.ToMenu();
                Config(game);
                // The first log-in's resource update emptied Text/; the credits are cached there again.
                Assert.False(Directory.Exists(Path.Combine(dataPath, "Text")));
                game.Run("call ConfigController.OnPushSectence 1");
                game.Until(Served("credit.txt"));
                game.Run("call ModalScrollSentence.Cancel", "wait 0.5", "call ConfigController.OnPushBackTitle", "wait 0.5", "call ModalYesNo.SetYes TITLE");
                game.Until(TestGame.Any<TitleController>, "the title");
                Assert.Contains("ModalCache(Clone)", game.Run("wait 0.5", "click contractButton", "call TitleController.OnPushCache", "wait 0.5", "screen"));
                Assert.True(Directory.Exists(Path.Combine(dataPath, "Text")));
                game.Run("call ModalCache.DeleteCache", "wait 0.5");
                // Deletion removes the Master and Text caches and leaves the User directory with
                // its single file.
                Assert.False(Directory.Exists(Path.Combine(dataPath, "Master")));
                Assert.False(Directory.Exists(Path.Combine(dataPath, "Text")));
                Assert.Single(Directory.GetFiles(Path.Combine(dataPath, "User")));
            }

            using var again = new TestGame(dataPath);
            Assert.False(again.Relogin());
            // The next login downloads the 16 master files again.
            Assert.Equal(16, Directory.GetFiles(Path.Combine(dataPath, "Master")).Length);
        }
    }
}
