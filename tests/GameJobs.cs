/*
 * Plays the Launcher's scene through text commands given to Execute, such as play, wait, mouse,
 * click and the menu button names. It then checks game state, panels, music, cursor, gravity,
 * camera, tunnel motion and obstacle pooling against fixed expected values. Each test builds a new
 * scene with Play.Start, at quality 5 unless given another. Play.Start seeds Random with 3, so the
 * positions and counts asserted here hold for that seed. Frames pass through wait commands or
 * through Play.Until, which fails the test when its condition is still false after its frame
 * limit, 6000 unless given.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>The game's jobs, each played from the Launcher's scene.</summary>
public class GameJobs
{
    [Fact]
    public void StartShowsTheMenuWithItsMusicAndAnEmptyDriftingTunnel()
    {
        Launcher game = Play.Start();
        // The first segment's z is taken before waiting, so the menu tunnel can be shown to move
        // toward lower z while nobody plays.
        Transform segment = game.tunnel.transform.GetChild(0);
        float z = segment.localPosition.z;
        game.Execute("wait 10");

        Assert.Equal(GameState.MainMenu, GameState.CurrState);
        Assert.True(game.panels.menuPanel.activeSelf);
        Assert.False(game.panels.inGameScorePanel.activeSelf || game.panels.hsPanel.activeSelf || game.panels.afterGamePanel.activeSelf);
        Assert.Equal("menu_intro", game.sound.musicSource.clip.name);
        Assert.True(Cursor.visible);
        Assert.True(segment.localPosition.z < z);
        // A longer stay in the menu must still leave every segment without obstacles.
        game.Execute("wait 300");
        Assert.Equal(0, game.ObstaclesInTunnel().Count());
    }

    [Fact]
    public void PlayRunsTheTunnelFillsRecycledSegmentsAndCountsTheScore()
    {
        Launcher game = Play.Start();
        game.Execute("play");
        Assert.Equal(GameState.Running, GameState.CurrState);
        Assert.True(game.panels.inGameScorePanel.activeSelf && !game.panels.menuPanel.activeSelf);
        Assert.StartsWith("game", game.sound.musicSource.clip.name);
        Assert.False(Cursor.visible);

        // With collisions off, no obstacle can end the run, so Until can wait for five recycled
        // segments. The score panel's text must then parse as a positive number.
        game.player.GetComponent<Rigidbody>().detectCollisions = false;
        Play.Until(() => game.tunnel.PrefabCounter == 5);
        // Recycles 1, 2 and 3 got two obstacles each; 4, like 0, is the empty treshold-th one.
        Assert.Equal(6, game.ObstaclesInTunnel().Count());
        Assert.True(int.Parse(Launcher.Child(game.panels.inGameScorePanel).text) > 0);
    }

    [Fact]
    public void SteeringPastACornerMovesToTheNextWallWithItsGravitySoundAndCamera()
    {
        Launcher game = Play.Start();
        game.Execute("play");
        // This mouse move is expected to carry the player past the bottom wall's right corner onto
        // the right wall at x 9.5, with gravity turned toward positive x.
        game.Execute("mouse 6 10");

        Assert.Equal("Right", game.player.Location);
        Assert.Equal(9.5f, game.player.transform.position.x, 3);
        Assert.True(Physics.gravity.x > 0);
        Assert.Contains("sound: wall_change", Play.Log.ToString());
        // After 120 more frames the camera is expected to have turned 90 degrees about z, checked
        // to whole degrees.
        game.Execute("wait 120");
        Assert.Equal(90, game.cameraManager.transform.rotation.eulerAngles.z, 0);
    }

    [Fact]
    public void CornersWrapBothWays()
    {
        Launcher game = Play.Start();
        game.Execute("play");
        var walls = new List<string>();
        // The moves go right, then back to the bottom, then left, then left once more. The fourth
        // move lands on the top wall, so the walls form a ring, and gravity keeps its 9.8 but
        // points at the new wall each time.
        foreach (string move in new[] { "mouse 6 10", "mouse -6 10", "mouse -6 15", "mouse -6 10" })
        {
            game.Execute(move);
            walls.Add(game.player.Location + " " + Physics.gravity);
        }
        Assert.Equal(new[] { "Right (9.8, 0.0, 0.0)", "Bottom (0.0, -9.8, 0.0)", "Left (-9.8, 0.0, 0.0)", "Top (0.0, 9.8, 0.0)" }, walls);
    }

    [Fact]
    public void RightClickFlipsToTheOppositeWallOverFlipTime()
    {
        Launcher game = Play.Start();
        game.Execute("play");
        // The right click (button 1) moves the player's wall to the top at once, while the player
        // is still flipping. After 40 frames it stands at y 4.07, mirroring the -4.07 of the
        // bottom wall that the respawn test expects.
        game.Execute("click 1");

        Assert.Equal("Top", game.player.Location);
        Assert.True(Physics.gravity.y > 0);
        Assert.Equal(ObjectState.Flipping, game.player.GetState());
        game.Execute("wait 40");
        Assert.Equal(4.07f, game.player.transform.position.y, 3);
        Assert.Equal(ObjectState.Running, game.player.GetState());
    }

    [Fact]
    public void DoubledSegmentCountsRaiseTheDifficultyAndSpeed()
    {
        Launcher game = Play.Start();
        game.Execute("play");
        game.player.GetComponent<Rigidbody>().detectCollisions = false;

        // Checkpoints come at 10 and 20 recycled segments. Between them the global modifier goes
        // from 1 to 2 and the tunnel's speed from 33 to 39, so this step adds 6.
        Play.Until(() => game.tunnel.PrefabCounter == 10);
        Assert.Equal(1, game.game.globalDiffModifier);
        Assert.Equal(33, game.tunnel.velocity.magnitude, 3);
        Play.Until(() => game.tunnel.PrefabCounter == 20);
        Assert.Equal(2, game.game.globalDiffModifier);
        Assert.Equal(1, game.tunnel.DiffModifier);
        Assert.Equal(39, game.tunnel.velocity.magnitude, 3);
    }

    [Fact]
    public void DifficultyCapsTheTierAtThePoolsLastAndTheSpeedBelowTwoSegmentsAFrame()
    {
        Launcher game = Play.Start();
        game.Execute("play");
        // Forty raises in a row must leave the tier at 2 and the speed between 300 and 399.9.
        for (int step = 1; step <= 40; step++)
        {
            game.tunnel.DiffModifier = step;
        }
        Assert.Equal(2, game.tunnel.DiffModifier);
        Assert.InRange(game.tunnel.velocity.magnitude, 300, 399.9f);
    }

    [Fact]
    public void MovingObstaclesSwingBetweenTwoPositionsAndTurn()
    {
        Launcher game = Play.Start();
        // The pool's first copy, with its tier at child 2, gives the obstacle. It is moved under
        // the first tunnel segment, where the test expects it to animate.
        Transform obstacle = game.obstacles.GetComponent<ObjectPoolerScript>().pooledObjects[0].transform.GetChild(2).GetChild(0);
        Transform block = obstacle.GetChild(0);
        Vector3 from = block.localPosition, to = block.GetComponent<ObstacleAnimManager>().positionTo;
        obstacle.parent = game.tunnel.transform.GetChild(0);

        // Every 61 frames the block is expected to reach the other end of its swing. After the
        // first wait it is at positionTo's x and turned about 90 degrees about z; after the second
        // it is back at its starting x.
        game.Execute("wait 61");
        Assert.Equal(to.x, block.localPosition.x, 1);
        Assert.InRange(block.localRotation.eulerAngles.z, 85, 95);
        game.Execute("wait 61");
        Assert.Equal(from.x, block.localPosition.x, 1);
    }

    [Fact]
    public void HittingAnObstacleShattersThePlayerFreezesTheTunnelAndShowsTheScore()
    {
        Launcher game = Play.Start();
        Play.Crash(game);
        // One piece's position and the first segment's z are taken before waiting. The piece must
        // move, as the player shatters, while the segment stays put, as the tunnel is frozen.
        Transform pieces = game.player.transform.FindChild("Player_Destroyed");
        Vector3 piece = pieces.GetChild(0).localPosition;
        float z = game.tunnel.transform.GetChild(0).localPosition.z;
        game.Execute("wait 10");

        Assert.True(pieces.gameObject.activeSelf && !game.player.transform.FindChild("Player_Whole").gameObject.activeSelf);
        Assert.NotEqual(piece.z, pieces.GetChild(0).localPosition.z);
        Assert.Equal(z, game.tunnel.transform.GetChild(0).localPosition.z);
        Assert.False(game.sound.musicSource.isPlaying);
        Assert.Contains("sound: crash", Play.Log.ToString());
        Assert.True(game.panels.afterGamePanel.activeSelf && !game.panels.inGameScorePanel.activeSelf);
        Assert.True(int.Parse(game.panels.highScoreText.text) > 0);
    }

    [Fact]
    public void LeftClickAfterACrashRebuildsRewindsAndRunsAgain()
    {
        Launcher game = Play.Start();
        Play.Crash(game);
        game.Execute("click 0");
        Assert.Equal(GameState.AwaitingThings, GameState.CurrState);
        Assert.Contains("sound: respawn", Play.Log.ToString());

        // Up to 70 frames are allowed for the run to come back.
        Play.Until(() => GameState.CurrState == GameState.Running, 70);
        Assert.Equal(-4.07f, game.player.transform.position.y, 3);
        Assert.Equal(0, game.player.transform.position.x, 3);
        Assert.True(game.player.transform.FindChild("Player_Whole").gameObject.activeSelf);
        Transform pieces = game.player.transform.FindChild("Player_Destroyed");
        Assert.False(pieces.gameObject.activeSelf);
        // The first piece is expected back at local x -0.5, so the shattered model is reset for
        // the next crash.
        Assert.Equal(-0.5f, pieces.GetChild(0).localPosition.x, 3);
        // Rounded and sorted, the segments' z values must be 1, 51, 101 and 151: four segments, 50
        // apart.
        var segments = game.tunnel.transform.Cast<Transform>().Select(s => s.localPosition.z).OrderBy(z => z).ToList();
        Assert.Equal(new[] { 1, 51, 101, 151 }, segments.Select(z => (int)System.Math.Round(z)));
        Assert.True(game.sound.musicSource.isPlaying);
    }

    [Fact]
    public void RightClickAfterACrashGoesBackToTheMenu()
    {
        Launcher game = Play.Start();
        Play.Crash(game);
        game.Execute("click 1");

        Assert.Equal(GameState.MainMenu, GameState.CurrState);
        Assert.True(game.panels.menuPanel.activeSelf && !game.panels.afterGamePanel.activeSelf);
        Assert.Equal("menu_intro", game.sound.musicSource.clip.name);
        Assert.True(Cursor.visible);
        Assert.True(game.player.transform.FindChild("Player_Whole").gameObject.activeSelf);
    }

    [Fact]
    public void OptionsReachTheMixerAndThePlayer()
    {
        Launcher game = Play.Start();
        game.Execute("options");
        // Music at -10 reaches the mixer as -10, but sfx at -40 is expected as -100, so the two
        // volumes are not passed on the same way.
        game.Execute("music -10");
        game.Execute("sfx -40");
        game.Execute("sensitivity 4");

        Assert.True(game.mixer.GetFloat("musicVol", out float music) && music == -10);
        Assert.True(game.mixer.GetFloat("sfxVol", out float sfx) && sfx == -100);
        Assert.Equal(4, game.player.sensitivity);
    }

    [Fact]
    public void MenuPanelsOpenAndCloseOneAtATime()
    {
        Launcher game = Play.Start();
        var shown = new List<string>();
        // Each button opens its panel and closes the one before. Pressing credits a second time
        // closes it, so the last entry is empty.
        foreach (string button in new[] { "options", "scores", "credits", "credits" })
        {
            game.Execute(button);
            shown.Add(string.Join(",", new[] { game.panels.optionsPanel, game.panels.hsPanel, game.panels.creditsPanel }.Where(p => p.activeSelf).Select(p => p.name)));
        }
        Assert.Equal(new[] { "OptionsPanel", "HSPanel", "CreditsPanel", "" }, shown);
    }

    [Fact]
    public void TheNameTypedAfterACrashBecomesTheNickname()
    {
        Launcher game = Play.Start();
        Play.Crash(game);
        game.Execute("nick Zed");
        Assert.Equal("Zed", game.game.nickName);
    }

    [Fact]
    public void MusicPlaysAnIntroThenItsLoopInTheMenuAndInARun()
    {
        Launcher game = Play.Start();
        // The intro plays once without looping. After 250 frames the loop clip has taken over and
        // loops, both in the menu and again for the game1 or game2 music of a run.
        Assert.False(game.sound.musicSource.loop);
        game.Execute("wait 250");
        Assert.Equal("menu_loop", game.sound.musicSource.clip.name);
        Assert.True(game.sound.musicSource.loop && game.sound.musicSource.isPlaying);

        game.Execute("play");
        string intro = game.sound.musicSource.clip.name;
        Assert.Matches("game[12]_intro", intro);
        game.Execute("wait 250");
        Assert.Equal(intro.Replace("intro", "loop"), game.sound.musicSource.clip.name);
        Assert.True(game.sound.musicSource.loop);
    }

    [Fact]
    public void LowQualityLevelsSwitchOffTheEffectsTheyName()
    {
        // Quality 0 switches off both effects; quality 1 switches off only antialiasing.
        Launcher lowest = Play.Start(0);
        Assert.False(lowest.cameraManager.GetComponent<Bloom>().enabled || lowest.cameraManager.GetComponent<Antialiasing>().enabled);
        Launcher low = Play.Start(1);
        Assert.True(low.cameraManager.GetComponent<Bloom>().enabled);
        Assert.False(low.cameraManager.GetComponent<Antialiasing>().enabled);
    }

    [Fact]
    public void ThePoolerNeverHandsOutAnActiveObstacle()
    {
        Launcher game = Play.Start();
        var pool = game.obstacles.GetComponent<ObstaclesMasterPoolerManager>();
        var handed = new HashSet<GameObject>();
        // Each obstacle handed out is placed under a tunnel segment before the next request. So
        // all twelve must be inactive when given, and no two may be the same.
        for (int i = 0; i < 12; i++)
        {
            GameObject obstacle = pool.GetObstacle(0, -1);
            Assert.False(obstacle.activeInHierarchy);
            obstacle.transform.parent = game.tunnel.transform.GetChild(0);
            handed.Add(obstacle);
        }
        Assert.Equal(12, handed.Count);
    }
}
