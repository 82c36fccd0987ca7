using System;
using System.IO;
using UnityEngine.SceneManagement;
using Xunit;
using AudioType = AudioManager.AudioType;

namespace Tests
{
    public class ConfigTests
    {
        static string Served(string file) =>
            File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "data", "cdn", "Assets", "Android", "Text", file))[0];

        [Fact]
        public void SavedVolumesSurviveARestartAndUnsavedOnesAreUndoneOnClose()
        {
            string dataPath;
            using (var game = new TestGame())
            {
                dataPath = game.DataPath;
                game.ToMenu();
                var set = game.Run("call MenuController.OnPushConfig", "wait 1.5", "call ConfigController.OnPushSoudMenu", "wait 0.5",
                    "slide bgmVolume 3", "slide seVolume 5", "slide voiceVolume 8", "screen",
                    "call ModalAudioConfig.OnPlayeSEButtonDown", "call ModalAudioConfig.OnPlayVoiceButtonDown", "call ModalAudioConfig.OnSaveButtonDown", "wait 0.5",
                    "call ConfigController.OnPushSoudMenu", "wait 0.5", "slide bgmVolume 9");
                Assert.Contains("text=\"30%\"", set);
                Assert.DoesNotContain("failed", set);
                Assert.Equal(0.9f, AudioManager.Instance.GetVolume(AudioType.BGM), 3);
                game.Run("call ModalAudioConfig.OnCloseButtonDown", "wait 0.5");
                Assert.Equal(0.3f, AudioManager.Instance.GetVolume(AudioType.BGM), 3);
            }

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
            var credits = game.Run("call MenuController.OnPushConfig", "wait 1.5", "call ConfigController.OnPushSectence 1", "wait 0.5", "screen");
            Assert.Contains("titleText [Text] text=\"クレジット\"", credits);
            Assert.Contains(Served("credit.txt"), credits);
            var terms = game.Run("call ModalScrollSentence.Cancel", "wait 0.5", "call ConfigController.OnPushSectence 0", "wait 0.5", "screen");
            Assert.Contains(Served("contract.txt"), terms);
            var help = game.Run("call ModalScrollSentence.Cancel", "wait 0.5", "call ConfigController.OnPushHelp", "wait 0.5",
                "call ModalHelp.ChangeAnswerPage 1", "wait 0.8", "screen");
            Assert.Contains("answerText [Text] text=\"設定の「サウンド」", help);
            Assert.DoesNotContain("buttonName", help);
            var back = game.Run("call ModalHelp.BackPage", "wait 0.8", "screen");
            Assert.Contains("buttonName [Text] text=\"音量を変えたい\"", back);
            Assert.DoesNotContain("answerText", back);
            Assert.Contains("[scene] scene_Menu", game.Run("call ConfigController.OnPushBackMenu", "wait 1.5"));
        }

        [Fact]
        public void CacheDeletionAtTheTitleKeepsTheUserSoTheNextLoginOnlyDownloadsTheMasterAgain()
        {
            string dataPath;
            using (var game = new TestGame())
            {
                dataPath = game.DataPath;
                game.ToMenu();
                var title = game.Run("call MenuController.OnPushConfig", "wait 1.5", "call ConfigController.OnPushBackTitle", "wait 0.5",
                    "call ModalYesNo.SetYes TITLE", "wait 1.5", "click contractButton", "call TitleController.OnPushCache", "wait 0.5", "screen");
                Assert.Contains("[scene] scene_Title", title);
                Assert.Contains("ModalCache(Clone)", title);
                Assert.True(Directory.Exists(Path.Combine(dataPath, "Text")));
                game.Run("call ModalCache.DeleteCache", "wait 0.5");
                Assert.False(Directory.Exists(Path.Combine(dataPath, "Master")));
                Assert.False(Directory.Exists(Path.Combine(dataPath, "Text")));
                Assert.Single(Directory.GetFiles(Path.Combine(dataPath, "User")));
            }

            using var again = new TestGame(dataPath);
            var login = again.Run("wait 5", "call TitleController.TapStart", "wait 3");
            Assert.DoesNotContain("ModalContract", login);
            Assert.Equal("scene_Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(16, Directory.GetFiles(Path.Combine(dataPath, "Master")).Length);
        }
    }
}
