/*
 * Drives the player with held keys and checks the HUD texts, tile-by-tile moves, the rewind on
 * Space and the ghost that Shift spawns after a rewind. Each case starts from Levels.Start and
 * reaches the player through PlayerControl.instance.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest {
    [Fact]
    public void HudShowsTheLevelTheClockAndTheClones() {
        Levels.Start("3");
        // Idle frames are expected to leave the clock at 0.0s, while one 16-frame move is expected
        // to show 0.2s.
        frames(30);
        Assert.Equal("Level 3", text("LevelText").text);
        Assert.Equal("0.0s", text("GameTimeText").text);
        Assert.Equal("Clones Available: 2", text("CloneText").text);
        move(KeyCode.RightArrow);
        Assert.Equal("0.2s", text("GameTimeText").text);
    }

    [Fact]
    public void AnArrowMovesOneWholeTileAndLeftWins() {
        Levels.Start("1");
        move(KeyCode.RightArrow);
        Assert.Equal(new Vector3(1f, 0f, 0f), player.transform.position);
        Assert.Equal(PlayerState.STATIONARY, player.playerState);
        // Right, left and up are pressed in the same frame. The player is expected back on x 0, so
        // left takes the turn.
        frames(1, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.UpArrow);
        frames(15);
        Assert.Equal(new Vector3(0f, 0f, 0f), player.transform.position);
        // No move while falling.
        player.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 1f);
        move(KeyCode.UpArrow);
        Assert.Equal(PlayerState.STATIONARY, player.playerState);
        Assert.Equal(0f, player.transform.position.y);

        // A frame rate below the target keeps the speed per second.
        Levels.Start("1");
        // Time.deltaTime is static and shared by every test, hence the restore in finally. At 1/30
        // s per frame, three frames are expected to give x 0.4, and eleven to reach the tile.
        Time.deltaTime = 1f / 30f;
        try {
            frames(1, KeyCode.RightArrow);
            frames(2);
            Assert.Equal(0.4f, player.transform.position.x, 0.001f);
            frames(8);
            Assert.Equal(new Vector3(1f, 0f, 0f), player.transform.position);
        }
        finally {
            Time.deltaTime = 1f / 60f;
        }
    }

    [Fact]
    public void SpaceWalksBackAlongTheRecordedFramesAndTheClock() {
        Levels.Start("1");
        move(KeyCode.RightArrow);
        move(KeyCode.UpArrow);
        frames(1, KeyCode.Space);
        // The list is copied after the first Space frame, so later frames can be checked against
        // it from the newest entry backwards: i = 1 reads the last entry.
        var recorded = player.pastFrames.ToList();
        for (int i = 1; i <= 12; i++) {
            frames(1, KeyCode.Space);
            Assert.Equal(recorded[recorded.Count - i].position, player.transform.position);
            Assert.Equal(recorded[recorded.Count - i].time, Utils.instance.gameTime);
        }
        Assert.EndsWith("s - REWINDING", text("GameTimeText").text);
        Assert.Equal(Color.red, text("GameTimeText").color);
        // Sixty more frames are expected to reach the oldest entry. The ending clone is expected
        // at (1, 1), where the rewind began after the moves right and up.
        frames(60, KeyCode.Space);
        Assert.Equal(recorded[0].position, player.transform.position);
        Assert.Equal(recorded[0].time, Utils.instance.gameTime);
        Assert.Equal(new Vector3(1f, 1f, 0f), find("EndingClone(Clone)").transform.position);
    }

    [Fact]
    public void ShiftAfterARewindSpawnsAGhostThatReplaysThenRetires() {
        Levels.Start("1");
        move(KeyCode.RightArrow);
        frames(40, KeyCode.Space);
        // Expected: one ghost, one clone fewer, and the clone text turned red.
        frames(1, KeyCode.LeftShift);
        Assert.Equal(1, count("Ghost(Clone)"));
        Assert.Equal("Clones Available: 1", text("CloneText").text);
        Assert.Equal(Color.red, text("CloneText").color);
        var ghost = find("Ghost(Clone)");
        frames(5);
        Assert.InRange(ghost.transform.position.x, 0.01f, 0.99f);
        frames(15);
        Assert.Equal(new Vector3(1f, 0f, 0f), ghost.transform.position);
        // The loop stops when the ghost's z reaches 10, or after 700 frames (about 11.7 s at 1/60
        // s). The clock is then expected between 10 and 10.1 s, and the ghost gone one frame
        // later.
        for (int i = 0; i < 700 && ghost.transform.position.z != 10f; i++) {
            frames(1);
        }
        Assert.InRange(Utils.instance.gameTime, 10f, 10.1f);
        frames(1);
        Assert.False(ghost);

        Levels.Start("1");
        // With no clones left, Shift is expected to spawn nothing and the count to stay at 0.
        player.clonesAvailable = 0;
        move(KeyCode.RightArrow);
        frames(40, KeyCode.Space);
        frames(1, KeyCode.LeftShift);
        Assert.Equal(0, count("Ghost(Clone)"));
        Assert.Equal("Clones Available: 0", text("CloneText").text);
    }
}
