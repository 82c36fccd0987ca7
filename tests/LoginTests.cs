using System;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class LoginTests
    {
        [Fact]
        public void FirstLaunchShowsTheTermsThenLogsInAndSavesTheUserAndMasters()
        {
            string dataPath;
            using (var game = new TestGame())
            {
                dataPath = game.DataPath;
                var terms = game.Run("wait 5", "call TitleController.TapStart", "wait 1", "screen");
                Assert.Contains("ModalContract", terms);
                Assert.Contains("利用規約", terms);
                Assert.False(Directory.Exists(Path.Combine(dataPath, "User")));

                var login = game.Run("call ModalContract.Callback", "wait 3");
                Assert.Contains("[scene] scene_Menu", login);
                Assert.Single(Directory.GetFiles(Path.Combine(dataPath, "User")));
                Assert.Equal(16, Directory.GetFiles(Path.Combine(dataPath, "Master")).Length);
                Assert.DoesNotContain("{", File.ReadAllText(Directory.GetFiles(Path.Combine(dataPath, "User"))[0]));
            }
            var saved = MasterWriteTimes(dataPath);

            using (var again = new TestGame(dataPath))
            {
                var login = again.Run("wait 5", "call TitleController.TapStart", "wait 3");
                Assert.DoesNotContain("ModalContract", login);
                Assert.Contains("[scene] scene_Menu", login);
                Assert.Equal(1, Rewritten(saved, dataPath));   // the resource version, which every log-in saves
            }

            // Saved versions older than the server's: the cached texts go and the master is downloaded again.
            Master.MasterVersion.LoadFromJSON("{\"all_version\":0}");
            Master.MasterVersion.Instance.Save();
            Master.ResourceVersion.LoadFromJSON("{\"all_version\":0}");
            Master.ResourceVersion.Instance.Save();
            Directory.CreateDirectory(Path.Combine(dataPath, "Text"));
            using (var old = new TestGame(dataPath))
            {
                Assert.Contains("[scene] scene_Menu", old.Run("wait 5", "call TitleController.TapStart", "wait 3"));
                Assert.False(Directory.Exists(Path.Combine(dataPath, "Text")));
                Assert.Equal(16, Rewritten(saved, dataPath));
            }
        }

        static DateTime[] MasterWriteTimes(string dataPath) =>
            Directory.GetFiles(Path.Combine(dataPath, "Master")).OrderBy(f => f).Select(File.GetLastWriteTimeUtc).ToArray();

        static int Rewritten(DateTime[] saved, string dataPath) => MasterWriteTimes(dataPath).Where((t, i) => t != saved[i]).Count();

        [Fact]
        public void WithTheServerDownTheErrorModalShowsAndOkReturnsToTheTitle()
        {
            using var game = new TestGame();
            game.Run("wait 5", "call TitleController.TapStart", "wait 1");
            Environment.SetEnvironmentVariable("GAME_API_URL", "http://127.0.0.1:9/");
            try
            {
                var error = game.Run("call ModalContract.Callback", "wait 2", "screen");
                Assert.Contains("ModalNetworkError", error);
                Assert.Contains("エラーコード:500", error);
                var back = game.Run("call ModalNetworkError.OnPushOkButtonDown", "wait 2");
                Assert.Contains("[scene] scene_Title", back);
                Assert.Equal("scene_Title", SceneManager.GetActiveScene().name);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_API_URL", TestGame.ApiUrl);
            }
        }
    }
}
