/*
 * Checks the order and timing rules the game depends on, played through the shared Play helper:
 * the logo giving way to the title with no key pressed, win checked ahead of lose on the same
 * frame, rain clearing fire before it heals, and when the player's storm starts and stops.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the game rests on.
/// </summary>
public class RuleTests
{
    [Fact]
    public void TheVideoEndingShowsTheTitle()
    {
        Play.Load("Game");
        // After 3.1 s, 186 frames, the title shows even though no key was pressed.
        Play.Run(3.1f);
        Assert.False(Play.Shown("Logo"));
        Assert.True(Play.Shown("Title"));
    }

    [Fact]
    public void WinIsCheckedBeforeLose()
    {
        var game = Play.StartGame("DDDDDDDDDDDDDDDDDDD1");
        var tiles = Play.Tiles();
        for (var i = 0; i < 19; i++)
        {
            // 11 trees, and 8 wasteland tiles beside the factory: 0.55 and 0.45.
            tiles[i].health = i < 11 ? 1 : -1;
        }

        Play.Run(1 / 60f);
        Assert.True(Play.Shown("Win"));
        Assert.False(Play.Shown("Lose"));
    }

    [Fact]
    public void RainPutsAFireOutBeforeRaisingHealthAndPartialProgressSnapsBack()
    {
        Play.Load("Game", "000\n111");
        Play.Run(0.05f);
        var tiles = Play.Tiles();
        tiles[0].StartFire();
        tiles[0].PourRain();
        // One pour lowers the fire from 1 to between 0.9 and 0.95 and leaves health at -1.
        Assert.InRange(tiles[0].fireIntensity, 0.9f, 0.95f);
        Assert.Equal(-1, tiles[0].health);

        for (var i = 0; i < 6; i++)
        {
            tiles[1].PourRain();
            tiles[4].PourRain();
            Play.Run(1 / 60f);
        }

        // After six frames of rain, tile 1 has risen from -1 and tile 4 from 0. With no more rain,
        // each falls back within 0.6 s to where it started.
        Assert.InRange(tiles[1].health, -0.6f, -0.5f);
        Assert.InRange(tiles[4].health, 0.4f, 0.5f);
        Play.Run(0.6f);
        Assert.Equal((-1f, 0f), (tiles[1].health, tiles[4].health));
    }

    [Fact]
    public void EveryThirdStormyCloudOrTheMaximumSizeStartsAStormThatSetsFires()
    {
        var game = Play.StartGame(Play.Level(10, 10, '1'));
        Play.Run(0.05f);
        var storm = game.player.transform.GetChild(2).gameObject;
        game.player.setStorm();
        game.player.setStorm();
        Play.Run(1 / 60f);
        // Two stormy clouds start nothing; the third starts the storm, child 2, with its sound.
        Assert.False(storm.activeSelf);
        game.player.setStorm();
        Play.Run(1 / 60f);
        Assert.True(storm.activeSelf);
        Assert.True(Play.Playing("electric"));
        // The storm sets fires, lasts past 4.1 s and ends before 4.3 s.
        Play.Run(4.1f);
        Assert.True(storm.activeSelf);
        Assert.Contains(Play.Tiles(), tile => tile.fireIntensity > 0);
        Play.Run(0.2f);
        Assert.False(storm.activeSelf);

        game.player.setSize(5);
        Play.Run(1 / 60f);
        Assert.True(storm.activeSelf);
    }
}
