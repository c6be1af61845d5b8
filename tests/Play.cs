using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The tests share one engine.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as the host does: the example's scenes, keys pressed between frames of 1/60 s.
/// </summary>
public static class Play
{
    static Play()
    {
        Scenes.Register();
    }

    public static string Level(int rows, int columns, char tile)
    {
        return string.Join("\n", System.Linq.Enumerable.Repeat(new string(tile, columns), rows));
    }

    /// <summary>
    /// Loads a fresh scene; its objects start on the next frame.
    /// </summary>
    public static void Load(string scene, string level = "1")
    {
        Scenes.Level = level;
        SceneManager.LoadScene(scene);
        Engine.Frame(1 / 60f);
    }

    public static void Run(float seconds)
    {
        for (var i = 0; i < System.Math.Round(seconds * 60); i++)
        {
            Engine.Frame(1 / 60f);
        }
    }

    public static void Press(KeyCode key)
    {
        Engine.SetKey(key, true);
        Engine.Frame(1 / 60f);
        Engine.SetKey(key, false);
    }

    /// <summary>
    /// Logo, title, controls: ends on the frame the game starts.
    /// </summary>
    public static GameController SkipIntro()
    {
        Run(0.1f);
        Press(KeyCode.Return);
        Run(0.6f);
        Press(KeyCode.Return);
        Run(0.6f);
        Press(KeyCode.Return);
        return GameController.Instance;
    }

    public static GameController StartGame(string level)
    {
        Load("Game", level);
        return SkipIntro();
    }

    public static List<Tile> Tiles()
    {
        var grid = GameController.Instance.tileGrid;
        var tiles = new List<Tile>();
        for (var i = 0; i < grid.SizeX * grid.SizeY; i++)
        {
            tiles.Add(grid.GetTile(i));
        }

        return tiles;
    }

    public static bool Playing(string sound)
    {
        return GameObject.Find(sound).GetComponent<AudioSource>().isPlaying;
    }

    public static bool Shown(string screen)
    {
        return GameObject.Find(screen) != null;
    }
}
