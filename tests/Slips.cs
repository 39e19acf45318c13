/*
 * Checks random choices and a score reset. The random checks draw many times under the seed that
 * Play.Start sets and accept a range around each expected share.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Slips that gave wrong results.</summary>
public class Slips
{
    [Fact]
    public void AnObstacleIsTurnedHalfTheTime()
    {
        Launcher game = Play.Start();
        Transform probe = new GameObject("probe").transform;
        int turned = 0;
        for (int i = 0; i < 10000; i++)
        {
            probe.localRotation = Quaternion.identity;
            // A 180-degree turn about z leaves w at cos 90° = 0, while the identity has w = 1. So
            // a w below 0.5 counts as a turned probe, and about 5000 of 10000 are expected.
            game.tunnel.RandomRotateOnVector(probe, new Vector3(0, 0, 180));
            turned += probe.localRotation.w < 0.5f ? 1 : 0;
        }
        Assert.InRange(turned, 4800, 5200);
    }

    [Fact]
    public void TheSelectedTierIsPicked()
    {
        Launcher game = Play.Start();
        var pool = game.obstacles.GetComponent<ObstaclesMasterPoolerManager>();
        Transform lastTier = game.obstacles.GetComponent<ObjectPoolerScript>().pooledObject.transform.GetChild(2);
        // 300 draws from tier 2 must include that tier at least once.
        var picked = Enumerable.Range(0, 300).Select(i => pool.GetObstacle(2, -1).transform.parent).ToList();
        Assert.Contains(picked, level => level.name == lastTier.name);

        // An obstacle whose copies all stand in the tunnel gives way to another of the same tier.
        var segment = new GameObject("segment").transform;
        // The tier's first obstacle is moved out of every copy into a segment. About a third of
        // 3000 draws, 900 to 1100, must still come from a parent named like that tier.
        foreach (GameObject branch in game.obstacles.GetComponent<ObjectPoolerScript>().pooledObjects)
        {
            branch.transform.GetChild(2).GetChild(0).parent = segment;
        }
        picked = Enumerable.Range(0, 3000).Select(i => pool.GetObstacle(2, -1).transform.parent).ToList();
        Assert.InRange(picked.Count(level => level.name == lastTier.name), 900, 1100);
    }

    [Fact]
    public void ALevelsLastObstacleIsPickedAsOftenAsTheOthers()
    {
        Launcher game = Play.Start();
        var pool = game.obstacles.GetComponent<ObstaclesMasterPoolerManager>();
        string last = game.obstacles.GetComponent<ObjectPoolerScript>().pooledObject.transform.GetChild(0).GetChild(2).name;
        // The level's obstacle at index 2 is expected in about a third of 900 draws, 250 to 350.
        int count = Enumerable.Range(0, 900).Count(i => pool.GetObstacle(0, -1).name == last);
        Assert.InRange(count, 250, 350);
    }

    [Fact]
    public void ARunFromTheMenuAfterARightClickStartsAtZero()
    {
        Launcher game = Play.Start();
        // The raised best means the crash sets no new record. After going back to the menu and
        // playing again, the current score must still start at 0.
        Play.Field(game.game, "highScore").SetValue(game.game, 1e6f);
        Play.Crash(game);
        game.Execute("click 1");
        game.Execute("play");
        Assert.Equal(0f, Play.Field(game.game, "currentScore").GetValue(game.game));
    }
}
