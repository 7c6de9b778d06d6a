/*
 * Checks that each clone replays what the player did in the round before. Each test plays some
 * frames and runs past the round change on the 601st frame, so a clone spawns. It then compares
 * the clone's x or heights with expected values or with the player's own recorded path.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static JobTests;

// Faults that gave wrong results on ordinary play: each test failed on the first commit.
public class ReplayTests
{
    [Fact]
    public void CloneGetsEntriesInOrderOfDown()
    {
        Level level = Floor();
        level.Run("d", 10);
        level.Run("d+w", 2);
        level.Run("d", 10);
        // 10 + 2 + 10 + 579 = 601 frames; the clone is then expected to walk 23 frames of 5/60 in
        // the next 60.
        level.Run("-", 579);
        PrefabScript clone = level.Clones.Single();
        level.Run("-", 60);
        Assert.Equal(16f + 23 * 5f / 60, clone.transform.position.x, 3);
    }

    [Fact]
    public void EntriesWithSameDownFireInOneFrame()
    {
        Level level = Floor();
        level.Run("d+w", 1);
        level.Run("d", 20);
        // 1 + 20 + 580 = 601 frames; the clone is expected to walk 22 frames.
        level.Run("-", 580);
        PrefabScript clone = level.Clones.Single();
        level.Run("-", 60);
        Assert.Equal(16f + 22 * 5f / 60, clone.transform.position.x, 3);
    }

    [Fact]
    public void EachCloneKeepsItsOwnVerticalSpeed()
    {
        Level level = Floor();
        // The w in frame 610 falls in the second round, so only the second clone, spawned after
        // 1201 frames in lane 2, is expected to jump.
        level.Run("-", 610);
        level.Run("w", 1);
        level.Run("-", 590);
        PrefabScript standing = level.Clones.First(), jumping = level.Clones.Last();
        Assert.Equal(2f, jumping.zPos);
        Assert.True(Heights(level, () => jumping.transform.position, 30).Max() > -11.5f);
        Assert.Equal(-13f, standing.transform.position.y);
    }

    [Fact]
    public void HoldAcrossRoundChangeCountsFromFrameZero()
    {
        Level level = Floor();
        // d is held over the round change at frame 600, and the entry is expected to count the
        // hold from frame 0 of the new round.
        level.Run("-", 590);
        level.Run("d", 20);
        level.Run("-", 1);
        Assert.Equal(new[] { "d at 0, to 10" }, Memory(level));
    }

    [Fact]
    public void CloneReplaysJumpAndDoubleJumpAlongPlayersPath()
    {
        Level level = Floor();
        List<float> path = Heights(level, () => At(level), 3, "w");
        path.AddRange(Heights(level, () => At(level), 15));
        path.AddRange(Heights(level, () => At(level), 2, "w"));
        path.AddRange(Heights(level, () => At(level), 60));
        // 3 + 15 + 2 + 60 + 521 = 601 frames; the clone's next 80 heights must equal the player's
        // 80 recorded ones, frame by frame.
        level.Run("-", 521);
        PrefabScript clone = level.Clones.Single();
        Assert.Equal(path, Heights(level, () => clone.transform.position, 80));
    }

    [Fact]
    public void JumpPadLaunchesPlayer()
    {
        Level level = Floor();
        // The pad spans y -14.5 to -14 under the start x of 16, so the player's feet at -14 touch
        // it from the first frame.
        level.Box("JumpPad", 16, -14.25f, 0, 1, 0.5f, 0.8f);
        level.Run("-", 10);
        Assert.True(At(level).y > -11, "y " + At(level).y);
    }
}
