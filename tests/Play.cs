using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the Launcher's scene and plays it the way a player does.</summary>
static class Play
{
    public static StringWriter Log;

    /// <summary>The scene, its scores pointed at that local port (by default one where nothing listens).</summary>
    public static Launcher Start(int quality = 5, int port = 0)
    {
        Engine.output = Log = new StringWriter();
        Launcher game = Launcher.Build(quality);
        port = port == 0 ? FreePort() : port;
        game.scores.addScoreURL = "http://localhost:" + port + "/index.php?";
        game.scores.highscoreURL = "http://localhost:" + port + "/displayunity.php?";
        UnityEngine.Random.seed = 3;
        return game;
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static void Until(Func<bool> done, int frames = 6000)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            Engine.Frame();
        }
        Assert.True(done());
    }

    /// <summary>Plays on without steering until an obstacle hits the player.</summary>
    public static void Crash(Launcher game)
    {
        if (GameState.CurrState == GameState.MainMenu)
        {
            game.Execute("play");
        }
        Until(() => GameState.CurrState == GameState.AwaitingInput);
    }

    public static FieldInfo Field(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
    }
}
