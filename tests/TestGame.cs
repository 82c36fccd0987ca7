// Runs the game in-process as the host does, on a fresh data folder, with the server stand-in
// started once for the whole test run, and keeps what the game printed.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Host;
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
        public string ToMenu()
        {
            var output = Run("wait 5", "call TitleController.TapStart", "wait 1", "call ModalContract.Callback", "wait 2");
            for (int i = 0; i < 40 && UnityEngine.Object.FindObjectsOfType<MenuController>().Length == 0; i++) output += Run("wait 0.25");
            return output + Run("wait 1");
        }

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
