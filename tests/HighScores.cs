/*
 * Posts and lists high scores against a ScoreServer that the constructor starts on a free local
 * port and Dispose stops. xUnit makes a new instance for each test, so each test has its own
 * server.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>High scores against the score server stand-in, started on a free local port.</summary>
public class HighScores : IDisposable
{
    readonly int port = Play.FreePort();
    readonly ScoreServer server;

    public HighScores()
    {
        server = new ScoreServer(port);
        server.Start();
    }

    public void Dispose()
    {
        server.Stop();
    }

    /// <summary>
    /// Reads a page from that server; WWW leaves the text empty when no response arrives.
    /// </summary>
    string Get(string page) => new WWW("http://localhost:" + port + "/" + page).text;

    [Fact]
    public void ARunIsPostedUnderTheNicknameOnlyWhenItBeatsTheSessionsBest()
    {
        Launcher game = Play.Start(port: port);
        Play.Crash(game);
        string score = game.panels.highScoreText.text;
        game.Execute("nick Ann Lee");
        game.Execute("click 0");
        Assert.Equal("Ann Lee " + score, Get("displayunity.php?"));

        // Raising the private best to 1e6 makes the next run lose, so the server must still hold
        // only Ann Lee's first score.
        Play.Field(game.game, "highScore").SetValue(game.game, 1e6f);
        Play.Crash(game);
        game.Execute("click 1");
        Assert.Equal("Ann Lee " + score, Get("displayunity.php?"));
    }

    [Fact]
    public void ScoresShowLoadingThenTheServersListBestFirst()
    {
        Launcher game = Play.Start(port: port);
        UnityEngine.UI.Text text = Launcher.Child(game.panels.hsPanel);
        game.Execute("scores");
        Assert.Equal("Loading Scores", text.text);
        game.Execute("wait 1");
        Assert.Equal("No scores!", text.text);

        Get("index.php?name=Ann&score=12");
        Get("index.php?name=Bob&score=30");
        // The first press closes the open scores panel, and the second opens it again, loading the
        // two posted scores.
        game.Execute("scores");
        game.Execute("scores");
        game.Execute("wait 1");
        Assert.Equal("Bob 30\nAnn 12", text.text);
    }

    [Fact]
    public void WithTheServerDownTheErrorIsPrintedAndTheGameGoesOn()
    {
        // Without a port, Play.Start points the scores at a free port where nothing listens.
        Launcher game = Play.Start();
        game.Execute("scores");
        game.Execute("wait 1");
        Assert.Contains("There was an error getting the high score: ", Play.Log.ToString());
        game.Execute("play");
        game.Execute("wait 10");
        Assert.Equal(GameState.Running, GameState.CurrState);
    }
}
