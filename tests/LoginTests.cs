/*
 * Drives the log-in flow of a real game instance against its API and checks what it shows on
 * screen and what it writes under the data path. The first test runs one data path through four
 * starts: a first launch that accepts the terms, a relogin, a relogin after the saved versions are
 * set to zero, and a start after the user save is truncated. Write times of the master files, read
 * before and after each start, tell which files were rewritten. The second test points the API URL
 * at an unreachable address and follows the error modal back to the title.
 */
using System;
using System.IO;
using System.Linq;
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
                game.Login();
                // Nothing is written to the User folder until the terms modal's callback runs,
                // which the assertion two lines down proves.
                var terms = game.Until("利用規約");
                Assert.Contains("ModalContract", terms);
                Assert.False(Directory.Exists(Path.Combine(dataPath, "User")));

                game.Run("call ModalContract.Callback");
                game.Until(TestGame.Any<MenuController>, "the menu");
                Assert.Single(Directory.GetFiles(Path.Combine(dataPath, "User")));
                Assert.Equal(16, Directory.GetFiles(Path.Combine(dataPath, "Master")).Length);
                // The user save contains no opening brace, so it is not stored as plain JSON text.
                Assert.DoesNotContain("{", File.ReadAllText(Directory.GetFiles(Path.Combine(dataPath, "User"))[0]));
            }
            // These write times are the baseline for every later Rewritten count, so they are read
            // only after the first game is disposed.
            var saved = MasterWriteTimes(dataPath);

            using (var again = new TestGame(dataPath))
            {
                Assert.False(again.Relogin());
                Assert.Equal(1, Rewritten(saved, dataPath));   // the resource version, which every log-in saves

                // A master reply with an error code (a token the server no longer knows): the error shows, the queue goes on.
                var token = GameManager.Instance.AuthToken;
                // The real token is kept and put back, so the request that follows runs with a
                // valid token again.
                GameManager.Instance.AuthToken = "expired";
                Api.CallMasterApi();
                again.Until("エラーコード:401");
                GameManager.Instance.AuthToken = token;
                again.Request(cb => Api.CallNovelReadEndApi(1, cb));
            }

            // Saved versions older than the server's: the cached texts go and the master is downloaded again.
            Master.MasterVersion.LoadFromJSON("{\"all_version\":0}");
            // Each version is saved after loading so the next TestGame on this data path reads
            // version zero.
            Master.MasterVersion.Instance.Save();
            Master.ResourceVersion.LoadFromJSON("{\"all_version\":0}");
            Master.ResourceVersion.Instance.Save();
            // An empty Text folder is created here so that the next start can show the version
            // mismatch deletes it.
            Directory.CreateDirectory(Path.Combine(dataPath, "Text"));
            using (var old = new TestGame(dataPath))
            {
                old.Relogin();
                Assert.False(Directory.Exists(Path.Combine(dataPath, "Text")));
                // All sixteen master files now differ from the baseline, against one on the plain
                // relogin.
                Assert.Equal(16, Rewritten(saved, dataPath));
            }

            // A save cut off mid-write reads as no save: the next start is a first launch again.
            var auth = Directory.GetFiles(Path.Combine(dataPath, "User"))[0];
            // Only the first ten characters of the user save are kept.
            File.WriteAllText(auth, File.ReadAllText(auth).Substring(0, 10));
            using (var cut = new TestGame(dataPath))
            {
                cut.ToMenu();
            }
        }

        /// <summary>
        /// The files are sorted by path so that two calls list them in the same order and can be
        /// compared position by position.
        /// </summary>
        static DateTime[] MasterWriteTimes(string dataPath) =>
            Directory.GetFiles(Path.Combine(dataPath, "Master")).OrderBy(f => f).Select(File.GetLastWriteTimeUtc).ToArray();

        /// <summary>
        /// Counts files whose write time differs from the baseline at the same index, for example 1
        /// when only the resource version file changed out of sixteen; it expects the same set of
        /// files as the baseline.
        /// </summary>
        static int Rewritten(DateTime[] saved, string dataPath) => MasterWriteTimes(dataPath).Where((t, i) => t != saved[i]).Count();

        [Fact]
        public void WithTheServerDownTheErrorModalShowsAndOkReturnsToTheTitle()
        {
            using var game = new TestGame();
            game.Login();
            game.Until(TestGame.Any<ModalContract>, "the terms");
            // Environment variables are process-wide, so the finally block puts the usual API URL
            // back for the other tests.
            Environment.SetEnvironmentVariable("GAME_API_URL", "http://127.0.0.1:9/");
            try
            {
                game.Run("call ModalContract.Callback");
                Assert.Contains("ModalNetworkError", game.Until("エラーコード:500"));
                // The title present before OK is kept; Unity's equality makes it null once
                // destroyed, so the wait below needs the old title gone and a new one loaded.
                var title = UnityEngine.Object.FindObjectOfType<TitleController>();
                game.Run("call ModalNetworkError.OnPushOkButtonDown");
                game.Until(() => title == null && TestGame.Any<TitleController>(), "the title again");
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_API_URL", TestGame.ApiUrl);
            }
        }
    }
}
