/*
 * Tests drive the example's Level frame by frame through the engine stub and compare the player,
 * its clones, coins, walls, platforms, console output and Program.Main against expected numbers.
 * Floor builds the scene for every test, and creating a new Level clears the static scene first.
 * At, Memory and Heights read the player's position, its memory entries as text, and the y after
 * each single frame. Output captures what is printed. With frames of 1/60 s, holding d moves the
 * player 5/60 units per frame in these expectations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    // The example's level: a floor whose top is at y = -14 under all lanes.
    internal static Level Floor()
    {
        // Statics outlive a scene here; a new run of the game starts them at 0.
        player.verticalVelocity = 0;
        Level level = new Level();
        // A box centred at (30, -14.5, 4) with size (60, 1, 10) spans x 0 to 60, y -14.5 to -14
        // and z -1 to 9.
        level.Box("Untagged", 30, -14.5f, 4, 60, 1, 10);
        return level;
    }

    internal static Vector3 At(Level level) => level.Player.transform.position;

    internal static List<string> Memory(Level level) => level.Player.GetComponent<player>().Memory.Select(m => m.ToString()).ToList();

    // Runs frames holding keys and gives the y of what position reads after each.
    internal static List<float> Heights(Level level, Func<Vector3> position, int frames, string keys = "-")
    {
        List<float> heights = new List<float>();
        for (int i = 0; i < frames; i++)
        {
            // One frame at a time, so each sample is taken after that frame's Update; position is
            // a delegate so it can follow a clone that exists only later.
            level.Run(keys, 1);
            heights.Add(position().y);
        }
        return heights;
    }

    /// <summary>
    /// Swaps Console.Out and restores it in finally even when the action throws, so later tests
    /// print to the real console again.
    /// </summary>
    internal static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    [Fact]
    public void PlayerWalksJumpsDoubleJumpsAndLands()
    {
        Level level = Floor();
        level.Run("d", 30);
        // 30 frames at 5/60 each move the player 2.5, from x 16 to 18.5.
        Assert.Equal(18.5f, At(level).x, 3);
        level.Run("w", 1);
        float single = Heights(level, () => At(level), 15).Max();
        level.Run("w", 1);
        float twice = Heights(level, () => At(level), 60).Max();
        // The single jump is expected to peak above -11.5, which is 1.5 over the standing height
        // of -13, and the double jump more than 1 higher than that.
        Assert.True(single > -11.5f && twice > single + 1, single + " then " + twice);
        // After 60 frames holding nothing, the player is expected back on the floor top, centre at
        // -13.
        Assert.Equal(-13f, At(level).y, 3);
    }

    [Fact]
    public void PlayerRecordsHoldsWithDownAndUpFrames()
    {
        Level level = Floor();
        level.Run("-", 5);
        level.Run("d", 10);
        level.Run("-", 1);
        level.Run("w", 2);
        level.Run("-", 1);
        // Frames count from 0: d is held in frames 5 to 14, so it is down at 5 and up at 15, the
        // first frame without it; w is held in 16 and 17 and up at 18.
        Assert.Equal(new[] { "d at 5, to 15", "w at 16, to 18" }, Memory(level));
    }

    [Fact]
    public void RoundChangeSpawnsCloneInNextLaneWithTheRound()
    {
        Level level = Floor();
        level.Run("d", 30);
        // 30 + 570 = 600 frames give no clone yet; the 601st frame brings the round change.
        level.Run("-", 570);
        Assert.Empty(level.Clones);
        level.Run("-", 1);
        PrefabScript clone = level.Clones.Single();
        Assert.Equal(1f, clone.zPos);
        Assert.Equal((16f, -13f, 1f), (clone.transform.position.x, clone.transform.position.y, clone.transform.position.z));
        // The clone carries the recorded walk, the player's memory is emptied and the player is
        // back at its start.
        Assert.Equal("d at 0, to 30", clone.MemoryClone.Single().ToString());
        Assert.Empty(Memory(level));
        Assert.Equal((16f, -13f, 0f), (At(level).x, At(level).y, At(level).z));
    }

    [Fact]
    public void CloneReplaysWalkAndStartsOverEveryRound()
    {
        Level level = Floor();
        level.Run("d", 30);
        level.Run("-", 571);
        PrefabScript clone = level.Clones.Single();
        level.Run("-", 100);
        float walked = clone.transform.position.x;
        // The clone is expected to walk 31 frames at 5/60, ending near 18.583.
        Assert.Equal(16f + 31 * 5f / 60, walked, 3);
        level.Run("-", 500);
        // 100 + 500 frames after the spawn bring the next round change, which puts the clone back
        // at x 16.
        Assert.Equal(16f, clone.transform.position.x);
        level.Run("-", 100);
        Assert.Equal(walked, clone.transform.position.x, 3);
    }

    [Fact]
    public void TouchingCoinDestroysIt()
    {
        Level level = Floor();
        // The coin spans x 17.25 to 17.75, so with a half width of 0.5 the player touches it from
        // x 16.75: after 5 frames it is at about 16.42, and after 10 at about 16.83.
        GameObject coin = level.Box("Coin", 17.5f, -13.5f, 0, 0.5f, 0.5f, 0.8f);
        level.Run("d", 5);
        Assert.Contains(coin, Engine.Objects);
        level.Run("d", 5);
        Assert.DoesNotContain(coin, Engine.Objects);
        // Only the floor keeps a BoxCollider.
        Assert.Single(Engine.Objects, o => o.GetComponent<BoxCollider>() != null);
    }

    [Fact]
    public void SpaceAgainstWallInAirJumpsAndGivesBackAirJump()
    {
        Level level = Floor();
        // The wall spans x 11.5 to 12.5 and y -14 to -8, so walking left stops the player at x 13,
        // reached after 36 of the 40 frames.
        level.Box("Untagged", 12, -11, 0, 1, 6, 1);
        level.Run("a", 40);
        level.Run("a+w", 1);
        level.Run("a", 10);
        level.Run("a+w", 1);
        level.Run("a", 5);
        level.Run("a+w", 1);
        Assert.Equal(6.5f, player.verticalVelocity, 3);
        level.Run("a+space", 1);
        Assert.Equal(10f, player.verticalVelocity, 3);
        level.Run("a", 5);
        level.Run("a+w", 1);
        Assert.Equal(9.5f, player.verticalVelocity, 3);
    }

    [Fact]
    public void StandingOnMovingPlatformParentsPlayerUntilLeavingIt()
    {
        Level level = Floor();
        // The platform spans x 19 to 21, with its top flush with the floor at -14: after 36 frames
        // the player is at x 19 and touches it; after 72 frames it is at x 22, with its left side
        // at 21.5, clear of the platform.
        GameObject platform = level.Box("MovingPlatform", 20, -14.25f, 0, 2, 0.5f, 0.8f);
        level.Run("d", 36);
        Assert.Same(platform.transform, level.Player.transform.parent);
        level.Run("d", 36);
        Assert.Null(level.Player.transform.parent);
    }

    [Fact]
    public void MemoryEntryPrintsItsHoldAndEqualsByButton()
    {
        MemoryEntry entry = new MemoryEntry { button = "a", down = 3, up = 9 };
        Assert.Equal("a at 3, to 9", entry.ToString());
        Assert.True(entry.Equals(new MemoryEntry { button = "a", down = 40, up = 41 }));
        Assert.False(entry.Equals(new MemoryEntry { button = "d", down = 3, up = 9 }));
        // Equals on null is expected to give false rather than throw.
        Assert.False(entry.Equals(null));
    }

    [Fact]
    public void IntTestLogsItsValuesOnStart()
    {
        string output = Output(() => Floor().Run("-", 2));
        // Two frames run but the values are printed once, because each script's Start is called
        // only in its first frame.
        Assert.Equal("0\n1\nFalse\nTrue\nDette er \t\n\"tekst!\"1\tDette er ogsåtekst\n", output.Replace("\r", ""));
    }

    [Fact]
    public void ExampleRunsInputFileAndStopsOnLineItCannotRead()
    {
        string file = Path.GetTempFileName();
        // The comment and the blank line print nothing, so the reports come from the box line and
        // from d 30.
        File.WriteAllText(file, "# a floor\nbox Untagged 30 -14.5 4 60 1 10\n\nd 30\n");
        string output = Output(() => Assert.Equal(0, Program.Main(new[] { file })));
        Assert.Contains("frame 30: player (18.50, -13.00, 0.00), parent none\nmemory: \nboxes: Untagged\n", output);
        File.WriteAllText(file, "d 30\nd+x 2\n");
        output = Output(() => Assert.Equal(1, Program.Main(new[] { file })));
        Assert.EndsWith("line 2 cannot be read: d+x 2\n", output);
        File.Delete(file);
    }
}
