// Runs the game in-process as the host does, on a fresh data folder, and keeps what it printed.
using System;
using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class TestGame : IDisposable
    {
        public readonly StringWriter Output = new StringWriter();
        public readonly Session Session;
        public readonly string DataPath;

        public TestGame(string dataPath = null)
        {
            DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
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

        public void Dispose()
        {
            Session.Quit();
        }
    }
}
