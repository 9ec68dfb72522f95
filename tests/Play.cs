using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The engine stand-in keeps one world per process, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the scene as a player would.</summary>
static class Play
{
    /// <summary>The round screen, with no server answering, and the given balance.</summary>
    public static SceneBuilder Scene(float balance = 1000f)
    {
        Environment.SetEnvironmentVariable("GAME_API_URL", $"http://127.0.0.1:{FreePort()}");
        var scene = new SceneBuilder();
        Host.Step(); // the balance request fails
        scene.betManager.SetPlayerBalance(balance);
        return scene;
    }

    /// <summary>What the action logged to the console.</summary>
    public static string Logged(Action action)
    {
        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try { action(); } finally { Console.SetOut(console); }
        return log.ToString();
    }

    public static GameObject Find(string name) => GameObject.Find(name);

    public static void Tap(string name, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            Host.Click(Find(name));
            Host.Step();
        }
    }

    public static string Amount(string name) => Find(name).GetComponentInChildren<TMP_Text>().text;

    public static string Message(SceneBuilder scene) => scene.uiManager.instructionMessageText.text;

    public static bool Shown(Button button) => button.gameObject.activeInHierarchy;

    /// <summary>Numbers whose button is lit, as the printed screen names them.</summary>
    public static string Lit(SceneBuilder scene) =>
        string.Join(",", scene.betManager.allButtons.Where(b => b.GetComponent<Image>().color.a > 0f).Select(b => b.name.Substring(6)));

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

/// <summary>The game server stand-in, started on a free port of 127.0.0.1, with ApiConfig pointed at it.</summary>
sealed class TestServer : IDisposable
{
    private readonly Process process;
    private readonly StringBuilder output = new StringBuilder();

    public TestServer(string options)
    {
        int port = Play.FreePort();
        string dll = Path.Combine(AppContext.BaseDirectory, "GameServer.dll");
        process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {port} {options}") { RedirectStandardOutput = true });
        process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        ConsoleShowing("listening");
        Environment.SetEnvironmentVariable("GAME_API_URL", $"http://127.0.0.1:{port}");
    }

    /// <summary>What the server printed of the requests it answered, once it shows the expected text (2 s at most).</summary>
    public string ConsoleShowing(string expected)
    {
        for (int i = 0; i < 40; i++)
        {
            lock (output)
                if (output.ToString().Contains(expected)) break;
            System.Threading.Thread.Sleep(50);
        }
        lock (output) return output.ToString();
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}
