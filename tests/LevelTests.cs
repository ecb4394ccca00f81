/*
 * Checks the clock text, which keys load which scene, reloads, falls and the menu's level field.
 * Each case builds a scene through Levels.Start, runs frames through the shared helpers, and reads
 * the active scene's name.
 */
using UnityEngine;
using Xunit;

public class LevelTests : GameTest {
    [Fact]
    public void TheClockKeepsOneDigitForAWholeReading() {
        Levels.Start("1");
        Utils.instance.gameTime = 12f;
        frames(1);
        Assert.Equal("12.0s", text("GameTimeText").text);
    }

    [Fact]
    public void ReturnLoadsTheNextLevelOnlyFromTheExitOrTheMenu() {
        Levels.Start("1");
        // Return pressed away from the exit is expected to leave the scene as it is.
        frames(1, KeyCode.Return);
        Assert.Equal("1", scene);
        // (6, 0) is the exit's tile. Its contact is found only at the end of a frame, after every
        // Update, so frames pass before Return is held.
        player.transform.position = new Vector3(6f, 0f, 0f);
        frames(2);
        frames(1, KeyCode.Return);
        Assert.Equal("2", scene);

        // From level 35, the exit is expected to lead to the menu rather than to a next level.
        Levels.Start("35");
        player.transform.position = new Vector3(6f, 0f, 0f);
        frames(2);
        frames(1, KeyCode.Return);
        Assert.Equal("0", scene);
        frames(1, KeyCode.Return);
        Assert.Equal("1", scene);
    }

    [Fact]
    public void RReloadsMLoadsTheMenuAndAFallReloads() {
        Levels.Start("2");
        var first = player;
        move(KeyCode.RightArrow);
        frames(1, KeyCode.R);
        Assert.Equal("2", scene);
        Assert.False(first);
        Assert.Equal(new Vector3(0f, 0f, 0f), player.transform.position);
        frames(1);
        Assert.Equal("0.0s", text("GameTimeText").text);

        var second = player;
        // The test expects this z to count as a fall and reload the level within one frame.
        player.transform.position = new Vector3(0f, 0f, 401f);
        frames(1);
        Assert.Equal("2", scene);
        Assert.False(second);

        frames(1, KeyCode.M);
        Assert.Equal("0", scene);
    }

    [Fact]
    public void LoadLevelTakesOnlyALevelNumber() {
        Levels.Start("0");
        // A non-number, 36 and -3 are each expected to leave the menu showing, while 7 loads.
        foreach (var level in new[] { "abc", "36", "-3" }) {
            Utils.instance.loadLevel(level);
            frames(1);
            Assert.Equal("0", scene);
        }
        Utils.instance.loadLevel("7");
        frames(1);
        Assert.Equal("7", scene);
    }
}
