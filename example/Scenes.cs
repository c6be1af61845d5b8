/*
 * Does in code what Unity's scene files would do. Register stores a builder per scene name, plus
 * the shared "Loading UI" prefab, and the engine calls a builder when a load of that name is
 * applied. Each builder creates objects, adds components and fills their serialized fields through
 * Set, so the field names here must match the scripts' fields. Prefab roots stay outside the scene
 * until copied, and the "Game" builder reads Level, which must be set before that scene loads.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Builds the scenes "Title" and "Game" in code, as Unity's loader would from the scene files, and
/// registers them with the "Loading UI" prefab.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The text of the level that the scene "Game" loads.
    /// </summary>
    public static string Level;

    public static void Register()
    {
        // Marked as a prefab and kept, this object survives scene loads but is never itself in a
        // scene; Resources.Load("Loading UI") returns it through the registration below.
        var loading = Prefab("Loading UI");
        Object.DontDestroyOnLoad(loading);
        loading.AddComponent<CanvasGroup>();
        loading.AddComponent<LoadScreen>();
        Engine.RegisterResource("Loading UI", loading);
        Engine.RegisterScene("Title", BuildTitle);
        Engine.RegisterScene("Game", BuildGame);
    }

    private static void BuildTitle()
    {
        Make("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        Make("Title").AddComponent<TitleController>();
        var walker = Make("Walker");
        walker.AddComponent<Animator>();
        walker.AddComponent<TestAnimSprite>();
    }

    private static void BuildGame()
    {
        Make("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        Set(Make("Tile Styles").AddComponent<TileStyles>(),
            "styles", new List<TileStyle> { Style("grass", 0), Style("grass", 1), Style("decoration", 0) },
            "treeSprites", Sprites("tree", 3), "decorationSprites", Sprites("decoration", 2), "factorySprite", new Sprite("factory"));

        var sounds = Make("Sound Manager");
        sounds.AddComponent<SoundManager>();
        // These object names are what the host lists under sounds while a source plays.
        foreach (var sound in new[] { "rain", "flying", "you_win", "you_lose", "pop_1", "pop_2", "pop_3", "electric" })
        {
            Make(sound, sounds).AddComponent<AudioSource>();
        }

        var tile = Prefab("Tile");
        var tilePrefab = tile.AddComponent<Tile>();
        // Child order matters: Fire is index 2 and gets the fire animation below.
        foreach (var part in new[] { "Background", "Tree", "Fire" })
        {
            Make(part, tile).AddComponent<SpriteRenderer>();
        }

        Set(tile.transform.GetChild(2).gameObject.AddComponent<SimpleAnim>(), "sprites", Sprites("fire", 4));
        var grid = Make("Tile Grid").AddComponent<TileGrid>();
        Set(grid, "levelFile", new TextAsset(Level), "tilePrefab", tilePrefab);

        var controller = Make("Game Controller").AddComponent<GameController>();
        var scene = Make("Scene");
        // Built inactive, so nothing under it wakes until it is activated.
        scene.SetActive(false);
        var cloud = Make("Oblak", scene);
        cloud.AddComponent<Rigidbody2D>();
        cloud.AddComponent<SpriteRenderer>();
        var player = Set(cloud.AddComponent<PlayerInput>(), "heroSprites", Sprites("hero", 10), "rainSprites", Sprites("rain", 12));
        // The push the cloud had at 60 frames a second, when the input was normalized.
        player.controlSensitivity = 60;
        // Storm is child 2; it starts off, and the host reads its state to print the storm flag.
        foreach (var part in new[] { "Rain", "Shadow", "Storm" })
        {
            Make(part, cloud).AddComponent<SpriteRenderer>();
        }

        cloud.transform.GetChild(2).gameObject.SetActive(false);

        var cloudTemplate = Prefab("Cloud");
        cloudTemplate.AddComponent<Rigidbody2D>();
        cloudTemplate.AddComponent<SpriteRenderer>();
        Set(cloudTemplate.AddComponent<CloudEnviroment>(), "cloudSprites", Sprites("cloud", 4), "cloudBigSprites", Sprites("big_cloud", 3));
        Make("Cloud Shadow", cloudTemplate).AddComponent<SpriteRenderer>();
        var maker = Set(Make("Cloud Maker", scene).AddComponent<CloudsMaker>(), "cloudTemplate", cloudTemplate);

        var logo = Screen("Logo", 1, true);
        var video = Make("Video", logo.gameObject);
        // The video ends and raises loopPointReached about 3 seconds after it starts playing.
        video.AddComponent<VideoPlayer>().length = 3;
        video.AddComponent<RawImage>().enabled = false;
        var title = Screen("Title", 1, false);
        Make("Background", title.gameObject);
        // Name hangs under the inactive Title, so it stays hidden until Title is activated.
        Screen("Name", 0, true).transform.SetParent(title.transform);
        Set(controller, "scene", scene, "logoScreen", logo, "titleScreen", title, "controlsScreen", Screen("Controls", 0, false),
            "winScreen", Screen("Win", 0, false), "loseScreen", Screen("Lose", 0, false), "fader", Screen("Fader", 0, false),
            "tileGrid", grid, "player", player, "cloudMaker", maker);
    }

    private static GameObject Make(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform);
        return go;
    }

    /// <summary>
    /// As a root marked as prefab, it and its children are outside the scene. Find and
    /// Engine.Active skip them, and their behaviours don't wake until a copy is made.
    /// </summary>
    private static GameObject Prefab(string name)
    {
        var go = new GameObject(name);
        go.isPrefab = true;
        return go;
    }

    private static CanvasGroup Screen(string name, float alpha, bool active)
    {
        var go = Make(name);
        go.SetActive(active);
        var group = go.AddComponent<CanvasGroup>();
        group.alpha = alpha;
        return group;
    }

    private static TileStyle Style(string name, int variation)
    {
        // Style("grass", 1) names its sprites "grass_1_wasteland", "grass_1_healthy_wet" and so
        // on.
        var key = name + "_" + variation;
        return new TileStyle
        {
            name = name, variation = variation, wastelandSprite = new Sprite(key + "_wasteland"),
            wastelandWetSprite = new Sprite(key + "_wasteland_wet"), healthySprite = new Sprite(key + "_healthy"),
            healthyWetSprite = new Sprite(key + "_healthy_wet"),
        };
    }

    private static List<Sprite> Sprites(string name, int count)
    {
        var sprites = new List<Sprite>();
        for (var i = 0; i < count; i++)
        {
            // Sprites("fire", 4) gives fire_0 to fire_3.
            sprites.Add(new Sprite(name + "_" + i));
        }

        return sprites;
    }

    /// <summary>
    /// Sets fields by name, private ones too, as Unity's loader does.
    /// </summary>
    private static T Set<T>(T component, params object[] fields)
    {
        for (var i = 0; i < fields.Length; i += 2)
        {
            // Fields are looked up on T. A name that is missing, or private in a base class, gives
            // null and throws at SetValue, and an odd count of arguments fails at fields[i + 1].
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(component, fields[i + 1]);
        }

        return component;
    }
}
