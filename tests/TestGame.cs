// Runs the game in-process as the host does, on a fresh data folder, with the server stand-in
// started once for the whole test run, and keeps what the game printed.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Host;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class TestGame : IDisposable
    {
        public static readonly int Port = FreePort();
        public static readonly string ApiUrl = "http://127.0.0.1:" + Port + "/";
        static IDisposable server;

        public readonly StringWriter Output = new StringWriter();
        public readonly Session Session;
        public readonly string DataPath;

        static TestGame()
        {
            Environment.SetEnvironmentVariable("GAME_API_URL", ApiUrl);
            Environment.SetEnvironmentVariable("GAME_RESOURCE_URL", ApiUrl + "cdn/");
            server = ServerHost.Start(Port, Path.Combine(AppContext.BaseDirectory, "data"));
        }

        /// <summary>A new game; given a data folder of an earlier game, it starts again on that data.</summary>
        public TestGame(string dataPath = null)
        {
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
            ForgetSavedData();
            Session = new Session(Output);
            Session.Boot();
        }

        /// <summary>Runs host commands, one a line, and returns what they printed.</summary>
        public string Run(params string[] commands)
        {
            int start = Output.GetStringBuilder().Length;
            foreach (var command in commands) Session.Execute(command);
            return Output.ToString().Substring(start);
        }

        /// <summary>From the splash to the menu as a new user: the terms, then the login.</summary>
        public void ToMenu()
        {
            Login();
            Until(Any<ModalContract>, "the terms");
            Run("call ModalContract.Callback");
            Until(Any<MenuController>, "the menu");
            Run("wait 1");
        }

        /// <summary>A returning user's start, from the splash to the menu; whether the terms were asked on the way.</summary>
        public bool Relogin()
        {
            Login();
            bool terms = false;
            Until(() => { terms |= Any<ModalContract>(); return Any<MenuController>(); }, "the menu");
            return terms;
        }

        /// <summary>Pages through the tutorial window until it closes; returns the screen it opened on.</summary>
        public string ReadTutorial()
        {
            var first = Until("Tutorial(Clone)");
            Until(() => !Run("wait 1", "click btnNextText", "wait 0.2", "click btnNext", "wait 0.5", "screen").Contains("Tutorial(Clone)"), "the tutorial read");
            return first;
        }

        /// <summary>Sends a request (handed its callback) and runs frames until it is answered; the game sends its requests
        /// one at a time, so every earlier one is answered too.</summary>
        public void Request(Action<Action> send)
        {
            bool answered = false;
            send(() => answered = true);
            Until(() => answered, "the server's answer");
        }

        public static bool Any<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Length > 0;

        /// <summary>From the splash, the title's start.</summary>
        public void Login()
        {
            Until(() => SceneManager.GetActiveScene().name == "scene_Title", "the title");
            Run("wait 1", "call TitleController.TapStart");
        }

        /// <summary>Runs frames until done, for at most a minute (or the given seconds) of wall clock: a busy machine runs
        /// the game slower than the clock.</summary>
        public void Until(Func<bool> done, string what, double seconds = 60)
        {
            bool ok = false;
            for (var clock = Stopwatch.StartNew(); !(ok = done()) && clock.Elapsed.TotalSeconds < seconds;) Run("wait 0.1");
            Assert.True(ok, "never came: " + what + "\n" + Run("screen"));
        }

        /// <summary>Runs frames until the screen shows what is awaited; returns that screen.</summary>
        public string Until(Func<string, bool> shows, string what, double seconds = 60)
        {
            string screen = null;
            Until(() => shows(screen = Run("screen")), what, seconds);
            return screen;
        }

        /// <summary>Until the screen shows the text (or, not shown, no longer shows it).</summary>
        public string Until(string text, bool shown = true) => Until(s => s.Contains(text) == shown, (shown ? "" : "gone: ") + text);

        public void Dispose()
        {
            Session.Quit();
        }

        /// <summary>Each run of the program reads its saved data afresh: drop what an earlier game in this process loaded.</summary>
        static void ForgetSavedData()
        {
            foreach (var type in typeof(UserAuth).Assembly.GetTypes())
            {
                for (var t = type.BaseType; t != null; t = t.BaseType)
                {
                    if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(SavableSingletonBase<>) && !type.IsAbstract)
                    {
                        t.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                    }
                }
            }
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
