using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;

/// <summary>
/// Runs the example host the way its user does: a fresh data folder, commands in, output read.
/// The code's base URLs reach a closed loopback port unless a server is given.
/// </summary>
sealed class Host
{
    static readonly string[] baseUrls = { "https://balanced.service.example/", "https://failover1.service.example/", "https://failover2.service.example/" };

    static readonly string folders = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "data", Environment.ProcessId.ToString())).FullName;

    public readonly string data = Directory.CreateDirectory(Path.Combine(folders, Guid.NewGuid().ToString("N"))).FullName;
    public readonly Dictionary<string, string> environment = new Dictionary<string, string>();

    public Host(int? serverPort = null)
    {
        Map(baseUrls.Select(_ => serverPort ?? FreePort()).ToArray());
    }

    /// <summary>
    /// Points each base URL, in order, at a port on this machine.
    /// </summary>
    public void Map(params int[] ports)
    {
        environment["WWW_URL_MAP"] = string.Join(";", baseUrls.Zip(ports, (url, port) => url + "=http://127.0.0.1:" + port + "/"));
    }

    /// <summary>
    /// Saved prefs before a start, e.g. Prefs("\"pullCount\":9").
    /// </summary>
    public void Prefs(string ints, string strings = "")
    {
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"strings\":{" + strings + "},\"ints\":{" + ints + "}}");
    }

    /// <summary>
    /// A saved pref as text, null when there is none.
    /// </summary>
    public string Pref(string key)
    {
        var root = JsonDocument.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json"))).RootElement;
        foreach (var kind in new[] { "strings", "ints" })
        {
            if (root.GetProperty(kind).TryGetProperty(key, out var value)) return value.ToString();
        }
        return null;
    }

    public string Run(params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        start.Environment["PERSISTENT_DATA_PATH"] = data;
        foreach (var pair in environment) start.Environment[pair.Key] = pair.Value;
        using (var process = Process.Start(start))
        {
            var output = process.StandardOutput.ReadToEndAsync();
            foreach (var command in commands) process.StandardInput.WriteLine(command);
            process.StandardInput.Close();
            if (!process.WaitForExit(120000)) process.Kill();
            return output.Result;
        }
    }

    /// <summary>
    /// The lines that "look" printed after the given command.
    /// </summary>
    public static string Screen(string output, int look = 1)
    {
        var parts = output.Split("> look\n");
        return string.Join("\n", parts[look].Split('\n').TakeWhile(l => !l.StartsWith("> ")).Where(l => l.StartsWith("text ") || l.StartsWith("dialog ")));
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

/// <summary>
/// The server stand-in on a free loopback port, stopped when disposed.
/// </summary>
sealed class Server : IDisposable
{
    public readonly int port = Host.FreePort();
    readonly Process process;

    public Server()
    {
        var root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
        var configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/')));
        var dll = Path.Combine(root, "stubs", "ShellServer", "bin", configuration, "net10.0", "ShellServer.dll");
        process = Process.Start(new ProcessStartInfo("dotnet", dll + " 127.0.0.1:" + port) { RedirectStandardOutput = true });
        var line = process.StandardOutput.ReadLineAsync();
        if (!line.Wait(30000) || line.Result == null || !line.Result.Contains("listening")) throw new InvalidOperationException("server stand-in did not start");
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
        process.Dispose();
    }
}

/// <summary>
/// A server on a free loopback port that answers every request with an HTTP error and a page of
/// text, stopped when disposed.
/// </summary>
sealed class ErrorServer : IDisposable
{
    public readonly int port = Host.FreePort();
    readonly HttpListener listener = new HttpListener();

    public ErrorServer()
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                context.Response.StatusCode = 500;
                var page = System.Text.Encoding.UTF8.GetBytes("<html><body><h1>500 Internal Server Error</h1><p>The server could not answer this request.</p></body></html>");
                context.Response.OutputStream.Write(page);
                context.Response.Close();
            }
        });
    }

    public void Dispose()
    {
        listener.Close();
    }
}
