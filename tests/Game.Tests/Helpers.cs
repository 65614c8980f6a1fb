using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>What the tests share: a fresh GAME_HOME, frames of the engine stand-in, the server stand-in and the host.</summary>
static class TestEnv
{
    public static string Home;

    [ModuleInitializer]
    internal static void Init()
    {
        Home = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Home);
        Environment.SetEnvironmentVariable("GAME_HOME", Home);
    }

    /// <summary>Runs frames until the condition holds, or fails after the time.</summary>
    public static void FramesUntil(Func<bool> cond, float seconds = 10)
    {
        var sw = Stopwatch.StartNew();
        while (!cond())
        {
            Assert.True(sw.Elapsed.TotalSeconds < seconds, "timed out");
            Loop.Frame();
            Thread.Sleep(5);
        }
    }

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>The server stand-in, started in-process on a free loopback port with a data folder of its own.</summary>
    public static (Microsoft.AspNetCore.Builder.WebApplication app, string host, string data) StartServer(Action<string> seed = null)
    {
        int port = FreePort();
        string data = Path.Combine(Home, "server-" + port);
        Directory.CreateDirectory(data);
        seed?.Invoke(data);
        var app = Server.Build("http://127.0.0.1:" + port, data);
        app.StartAsync().Wait();
        return (app, "127.0.0.1:" + port + "/mimevex/web", data);
    }

    /// <summary>Runs the built host with the commands on stdin and returns what it printed.</summary>
    public static string RunHost(string app, string server, string commands, int timeoutSeconds = 60, string home = null, string args = "")
    {
        home ??= Path.Combine(Home, "host-" + Guid.NewGuid().ToString("N"));
        var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" " + app + " --server " + server + " " + args)
        { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        psi.Environment["GAME_HOME"] = home;
        using var p = Process.Start(psi);
        var err = p.StandardError.ReadToEndAsync();
        var output = p.StandardOutput.ReadToEndAsync();
        p.StandardInput.Write(commands);
        p.StandardInput.Close();
        if (!p.WaitForExit(timeoutSeconds * 1000)) { p.Kill(true); Assert.Fail("the host did not end:\n" + output.Result); }
        return output.Result + err.Result;
    }
}
