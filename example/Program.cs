/*
 * Drives the game headlessly from stdin. Key lines change the held keys, and each wait line runs
 * whole 1/60 s frames and then prints a text snapshot of the scene. The snapshot always has time,
 * scene, visible canvas groups and camera colour. In scene "Game" it adds the cloud, the playing
 * sounds and, once the grid has a width, a tile map. The program stops at the end of input or as
 * soon as a frame requests quit.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part: loads the scene "Title", reads `down KEY`, `up KEY` and `wait SECONDS` from stdin, runs
/// the frames and prints what the screen would show after each wait.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Number parsing and the 0.00 formats then use a dot as the decimal mark whatever the
        // machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Level = File.ReadAllText(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Level.txt"));
        Scenes.Register();
        SceneManager.LoadScene("Title");
        // LoadScene only queues the load; this zero-length frame applies it, so "Title" exists
        // before the first command is read.
        Engine.Frame(0);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            // IsDefined rejects numeric names such as "42", which TryParse would accept.
            if (words.Length == 2 && (words[0] == "down" || words[0] == "up") && Enum.TryParse<KeyCode>(words[1], out var key) && Enum.IsDefined(key))
            {
                Engine.SetKey(key, words[0] == "down");
            }
            else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], out var seconds))
            {
                // Seconds round to whole frames: "wait 0.5" runs 30, while "wait 0.005" rounds to
                // none and just prints the screen.
                for (var i = 0; i < Math.Round(seconds * 60); i++)
                {
                    Engine.Frame(1 / 60f);
                    if (Engine.QuitRequested)
                    {
                        Console.WriteLine("quit");
                        return;
                    }
                }

                Console.Write(Screen());
            }
            else
            {
                Console.WriteLine("unknown command: " + line);
            }
        }
    }

    private static string Screen()
    {
        var text = new StringBuilder();
        var groups = Engine.Active<CanvasGroup>().Select(group => $"{group.gameObject.name}:{group.alpha:0.00}");
        var background = Camera.main.backgroundColor;
        text.Append($"t={Time.timeSinceLevelLoad:0.00} scene={Engine.SceneName} screens={string.Join(",", groups)} camera={background.r:0.00},{background.g:0.00},{background.b:0.00}");
        var game = Engine.SceneName == "Game" ? GameController.Instance : null;
        if (game == null) return text.AppendLine().ToString();

        var player = game.player;
        var sounds = Engine.Active<AudioSource>().Where(sound => sound.isPlaying).Select(sound => sound.gameObject.name);
        // Child 2 is the "Storm" object, by the order in which Scenes builds the cloud's children.
        text.AppendLine($" cloud=({player.transform.position.x:0.00},{player.transform.position.y:0.00}) size={player.cloudSize:0.00} storm={(player.transform.GetChild(2).gameObject.activeSelf ? "yes" : "no")} sounds={string.Join(",", sounds)}");
        var grid = game.tileGrid;
        if (grid.SizeX == 0) return text.ToString();

        var stats = grid.GetTileStats();
        text.AppendLine($"trees={stats.treesRatio:0.00} wasteland={stats.wastelandRatio:0.00}");
        for (var y = 0; y < grid.SizeY; y++)
        {
            for (var x = 0; x < grid.SizeX; x++)
            {
                // Tiles are stored row by row: with SizeX 10, x 3 and y 2 read tile 23.
                text.Append(Glyph(grid.GetTile(y * grid.SizeX + x)));
            }

            text.AppendLine();
        }

        return text.ToString();
    }

    /// <summary>
    /// F factory, D decoration, * burning, T tree, . grass, _ wasteland.
    /// </summary>
    private static char Glyph(Tile tile)
    {
        if (tile.Type == Tile.TileType.factory) return 'F';
        if (tile.Type == Tile.TileType.decoration) return 'D';
        if (tile.fireIntensity > 0) return '*';
        // Health of 1 or more is a tree and below 0 is wasteland, so 0.5 shows as grass.
        return tile.health >= 1 ? 'T' : tile.health < 0 ? '_' : '.';
    }
}
