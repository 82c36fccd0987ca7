// Stand-in for the game's server and CDN host process: starts the listener and waits for Ctrl+C or stdin EOF.

public static class Program
{
    public static int Main(string[] args)
    {
        var portText = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
        int port = int.TryParse(portText, out var p) && p > 0 ? p : 8080;
        var dataDir = Path.Combine(AppContext.BaseDirectory, "data");

        using var host = ServerHost.Start(port, dataDir);
        Console.WriteLine($"GameServer listening on http://127.0.0.1:{port}/ (data: {dataDir})");

        var stop = new ManualResetEventSlim(false);
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        var stdinWatcher = new Thread(() =>
        {
            try { while (Console.In.ReadLine() != null) { } } catch (Exception) { }
            stop.Set();
        }) { IsBackground = true };
        stdinWatcher.Start();

        stop.Wait();
        Console.WriteLine("GameServer stopped");
        return 0;
    }
}

/// <summary>Entry point for tests and the console program: one HttpListener serving the API and /cdn/.</summary>
public static class ServerHost
{
    public static IDisposable Start(int port, string dataDir = null)
    {
        dataDir ??= Path.Combine(AppContext.BaseDirectory, "data");
        var server = new GameServer(port, dataDir);
        server.Start();
        return server;
    }
}
