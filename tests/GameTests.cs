/*
 * Plays the game through the shared Play helper, which loads a scene and then advances the engine
 * in frames of 1/60 s. Each test checks its results on objects found by name, on tile fields and
 * on the sound sources. Every test begins with Load or StartGame, so scene state does not carry
 * from one test to the next. The LoadScreen.WaitForExternal flag is static, and the first test
 * clears it again before it ends. Play.Run rounds each time to whole frames, so 0.05 s is 3
 * frames, 0.1 s is 6 frames and 1 s is 60 frames.
 */
using System.Collections.Generic;
using DeepCopy.ArrayExtensions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// What each part of the game does, played through the host's scenes.
/// </summary>
public class GameTests
{
    [Fact]
    public void AnyKeyOnTheTitleLoadsTheGameOnceBehindAFadingOverlay()
    {
        Play.Load("Title");
        // The second Return press checks that a key pressed during loading does not start a second
        // LoadScreen.
        Play.Press(KeyCode.Return);
        Play.Press(KeyCode.Return);
        // Set after the presses, so the Game scene loads while the overlay stays at full alpha
        // until the flag is cleared again below.
        LoadScreen.WaitForExternal = true;
        Play.Run(0.2f);
        var overlay = GameObject.Find("Loading UI").GetComponent<CanvasGroup>();
        Assert.Single(Engine.Active<LoadScreen>());
        // Twelve frames into the fade, the overlay is expected part way up and the Title scene is
        // still current.
        Assert.InRange(overlay.alpha, 0.2f, 0.6f);
        Assert.Equal("Title", Engine.SceneName);

        Play.Run(1);
        Assert.Equal("Game", Engine.SceneName);
        Assert.Equal(1, overlay.alpha);
        LoadScreen.WaitForExternal = false;
        Play.Run(0.6f);
        Assert.False(Play.Shown("Loading UI"));
        Assert.True(Play.Shown("Logo"));
    }

    [Fact]
    public void KeysStepFromTheLogoThroughTitleAndControlsIntoTheGame()
    {
        Play.Load("Game");
        // Load has already run one frame, so the video image is still off after 4 frames and on
        // after 10.
        Play.Run(0.05f);
        var image = GameObject.Find("Video").GetComponent<RawImage>();
        Assert.False(image.enabled);
        Play.Run(0.1f);
        Assert.True(image.enabled);

        Play.Press(KeyCode.Return);
        Assert.False(Play.Shown("Logo"));
        var name = GameObject.Find("Name").GetComponent<CanvasGroup>();
        // The name stays at alpha 0 for 0.9 s after the logo closes, and 1.5 s later it is about
        // half faded in.
        Play.Run(0.9f);
        Assert.Equal(0, name.alpha);
        Play.Run(1.5f);
        Assert.InRange(name.alpha, 0.4f, 0.55f);

        Play.Press(KeyCode.Return);
        Play.Run(0.6f);
        Assert.False(Play.Shown("Title"));
        Assert.Equal(1, GameObject.Find("Controls").GetComponent<CanvasGroup>().alpha);
        // The cloud object appears only on the third Return, not while the controls screen is
        // shown.
        Assert.False(Play.Shown("Oblak"));
        Play.Press(KeyCode.Return);
        Assert.True(Play.Shown("Oblak"));
    }

    [Fact]
    public void TheGameColoursTheCameraAndSpawnsAFactoryAtOnceAFireEveryFiveSecondsAndAFactoryEveryMinute()
    {
        var game = Play.StartGame(Play.Level(10, 10, '1'));
        var background = Camera.main.backgroundColor;
        // The background is the hex colour 42 3B 34 as fractions of 255, with full alpha.
        Assert.Equal(new[] { 0x42 / 255f, 0x3B / 255f, 0x34 / 255f, 1 }, new[] { background.r, background.g, background.b, background.a });
        Assert.Single(Play.Tiles(), tile => tile.Type == Tile.TileType.factory);

        // Out of the stormy clouds' reach in a corner, so no storm sets fires.
        game.player.transform.position = new Vector3(100, 100);
        // A fire is expected at 5 s: there is none after 4.9 s (294 frames) and exactly one after
        // 5.1 s.
        Play.Run(4.9f);
        Assert.DoesNotContain(Play.Tiles(), tile => tile.fireIntensity > 0);
        Play.Run(0.2f);
        Assert.Single(Play.Tiles(), tile => tile.fireIntensity > 0);
        // The added 55 s bring the total to 60.1 s, just past the minute when a second factory is
        // due. The size is reset each second because a cloud that shrinks to nothing loses the
        // game, as the theory below shows.
        for (var i = 0; i < 55; i++)
        {
            Play.Run(1);
            game.player.cloudSize = 1;
        }

        Assert.Equal(2, Play.Tiles().FindAll(tile => tile.Type == Tile.TileType.factory).Count);
    }

    [Fact]
    public void TheLevelTextBuildsACentredMapOfTiles()
    {
        // The level reads as 4 columns by 2 rows, indexed row by row. The asserts map '0' to
        // health -1, '1' to 0, '2' to 1, 'D' to decoration, and 'x' to a health picked from -1, 0
        // or 1.
        Play.Load("Game", "012D\nx210");
        Play.Run(0.05f);
        var grid = GameController.Instance.tileGrid;
        var tiles = Play.Tiles();
        Assert.Equal((4, 2), (grid.SizeX, grid.SizeY));
        Assert.Equal(new[] { -1f, 0, 1, 1, 0, -1 }, new[] { tiles[0].health, tiles[1].health, tiles[2].health, tiles[5].health, tiles[6].health, tiles[7].health });
        Assert.Equal(Tile.TileType.decoration, tiles[3].Type);
        Assert.Contains(tiles[4].health, new[] { -1f, 0, 1 });
        // The grid is centred on the origin, so 4 columns give centres at -1.5, -0.5, 0.5 and 1.5
        // widths, and the first row sits half a height above zero.
        Assert.Equal(-1.5f * Tile.width, tiles[0].transform.position.x, 4);
        Assert.Equal(0.5f * Tile.height, tiles[0].transform.position.y, 4);

        // A point 0.3 off tile 6's centre still maps to tile 6, and index 8 is past the last tile,
        // 7.
        Assert.Same(tiles[6], grid.GetTileOnWorldPos(tiles[6].transform.position + new Vector3(0.3f, -0.3f)));
        Assert.Null(grid.GetTileOnWorldPos(new Vector3(3, 0)));
        Assert.Null(grid.GetTile(8));
        // The boundary starts one half tile left of the leftmost centre and is 2 units wider than
        // the 4 tiles.
        Assert.Equal(-2 * Tile.width, grid.Boundary.x, 4);
        Assert.Equal(4 * Tile.width + 2, grid.Boundary.width, 4);
        var stats = grid.GetTileStats();
        // The decoration tile counts in the denominator of 8: the trees are tiles 2 and 5, plus
        // tile 4 when its random roll gave 1.
        Assert.Equal((tiles[4].health == 1 ? 3 : 2) / 8f, stats.treesRatio);
        Assert.Equal((tiles[4].health == -1 ? 3 : 2) / 8f, stats.wastelandRatio);

        // The trailing newline adds no third row.
        Play.Load("Game", "12\n21\n");
        Play.Run(0.05f);
        grid = GameController.Instance.tileGrid;
        Assert.Equal((2, 2), (grid.SizeX, grid.SizeY));
    }

    [Fact]
    public void ArrowsPushTheCloudDragStopsItAndCloudAndCameraStayInsideTheBoundary()
    {
        var game = Play.StartGame(Play.Level(10, 40, '1'));
        var cloud = game.player.GetComponent<Rigidbody2D>();
        Engine.SetKey(KeyCode.RightArrow, true);
        Play.Run(0.5f);
        Engine.SetKey(KeyCode.RightArrow, false);
        // Half a second of the right arrow moves the cloud between 2 and 5 units, and the camera
        // follows its x exactly.
        Assert.InRange(cloud.position.x, 2, 5);
        Assert.Equal(cloud.position.x, Camera.main.transform.position.x);
        Play.Run(1);
        // One second after release, drag has brought the cloud to rest.
        Assert.InRange(cloud.velocity.magnitude, 0, 0.01f);
        Engine.SetKey(KeyCode.RightArrow, true);
        // These 30 frames of 1/30 s are stepped directly. Holding the key this long reaches the
        // speed where push and drag balance, controlSensitivity divided by brakeSensitivity, to
        // one decimal.
        for (var i = 0; i < 30; i++)
        {
            Engine.Frame(1 / 30f);
        }

        Engine.SetKey(KeyCode.RightArrow, false);
        Assert.Equal(game.player.controlSensitivity / game.player.brakeSensitivity, cloud.velocity.x, 1);

        // The cloud is reset to size 1 so that it cannot vanish during the 5 s push into the
        // corner.
        game.player.cloudSize = 1;
        Engine.SetKey(KeyCode.RightArrow, true);
        Engine.SetKey(KeyCode.UpArrow, true);
        Play.Run(5);
        Engine.SetKey(KeyCode.RightArrow, false);
        Engine.SetKey(KeyCode.UpArrow, false);
        var boundary = game.tileGrid.Boundary;
        // Bottom is y plus height, the larger y, which the up arrow reaches, so the cloud is
        // clamped exactly onto the boundary corner.
        Assert.Equal(new Vector2(boundary.right, boundary.bottom), cloud.position);
        // The camera stops 5 units inside bottom and 5 × 1920/1080 ≈ 8.89 units inside right, so
        // its view edge meets the boundary.
        Assert.Equal(boundary.right - 5 * 1920 / 1080f, Camera.main.transform.position.x, 4);
        Assert.Equal(boundary.bottom - 5, Camera.main.transform.position.y, 4);
    }

    [Fact]
    public void HeldSpaceRainsFireOutAndTreesUpWhileTheCloudShrinks()
    {
        // Under the rain at the start: tiles 83 and 84, set burning so that the factory takes tile 99.
        Play.Load("Game", string.Concat(System.Linq.Enumerable.Repeat("DDDDDDDDDD\n", 8)) + "DDD00DDDDD\nDDDDDDDDD1");
        Play.Run(0.05f);
        var rained = new[] { Play.Tiles()[83], Play.Tiles()[84] };
        foreach (var tile in rained)
        {
            tile.StartFire();
        }

        // SkipIntro ends on the frame the game starts, and three more frames pass before Space is
        // held.
        var game = Play.SkipIntro();
        Play.Run(0.05f);
        Engine.SetKey(KeyCode.Space, true);
        Play.Run(1);
        Assert.True(Play.Playing("rain"));
        // Within one second of rain, both tiles go from burning at health -1 to no fire and full
        // health 1.
        Assert.All(rained, tile => Assert.Equal((0f, 1f), (tile.fireIntensity, tile.health)));
        Assert.InRange(game.player.cloudSize, 0, 0.91f);

        Engine.SetKey(KeyCode.Space, false);
        Play.Run(0.05f);
        Assert.True(Play.Playing("flying"));
        Assert.False(Play.Playing("rain"));
    }

    [Fact]
    public void CloudsSpawnFeedOrEatThePlayerAndWrapAround()
    {
        var game = Play.StartGame(Play.Level(10, 10, '1'));
        // In a corner, out of the stormy clouds' reach.
        game.player.transform.position = new Vector3(100, 100);
        Play.Run(0.05f);
        var clouds = Engine.Active<CloudEnviroment>();
        var big = clouds.FindAll(cloud => cloud.cloudType == 1);
        var small = clouds.FindAll(cloud => cloud.cloudType == 0 && cloud.getStormy() == 0);
        // The 63 clouds are 40 big ones, 20 small calm ones, and 3 that are neither, matching the
        // three stormy clouds the factory test finds.
        Assert.Equal((40, 20, 63), (big.Count, small.Count, clouds.Count));
        Assert.All(small, cloud => Assert.InRange(cloud.transform.position.magnitude, 3.9f, 30));

        // Only one big cloud is kept, so no other cloud can reach the player while the feeding is
        // timed.
        var eater = big[0];
        foreach (var cloud in big.GetRange(1, 39))
        {
            Object.Destroy(cloud.gameObject);
        }

        eater.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        eater.transform.position = new Vector3(20, 15);
        var meal = small[0];
        meal.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        meal.transform.position = game.player.transform.position;
        Play.Run(6);
        // Over 6 s the player eats the small cloud placed on it, and a replacement keeps the calm
        // small clouds at 20.
        Assert.DoesNotContain(meal, Engine.Active<CloudEnviroment>());
        Assert.Equal(20, Engine.Active<CloudEnviroment>().FindAll(cloud => cloud.cloudType == 0 && cloud.getStormy() == 0).Count);
        var fed = game.player.cloudSize;
        Assert.InRange(fed, 1.1f, 1.5f);

        eater.transform.position = game.player.transform.position;
        Play.Run(1);
        // A big cloud on the player takes at least 0.05 of size in one second.
        Assert.InRange(game.player.cloudSize, 0, fed - 0.05f);

        small[1].transform.position = new Vector3(24.5f, 0);
        Play.Run(1 / 60f);
        // A small cloud past the right edge at x = 24.5 is back near the left edge, between -24
        // and -23, one frame later.
        Assert.InRange(small[1].transform.position.x, -24, -23);
    }

    [Fact]
    public void FireBurnsAnUnburntTileOnlyWhileItIsDry()
    {
        // Only the centre tile is not decoration, so SpawnFire can only pick tile 4.
        Play.Load("Game", "DDD\nD1D\nDDD");
        Play.Run(0.05f);
        var grid = GameController.Instance.tileGrid;
        var tile = grid.GetTile(4);
        grid.SpawnFire();
        Assert.Equal(1, tile.fireIntensity);
        Play.Run(1);
        // Burning for one second takes the tile from health 0 to about -0.5.
        Assert.InRange(tile.health, -0.55f, -0.45f);

        tile.PourRain();
        var health = tile.health;
        // While rained on, the burnt tile's health does not change for 0.4 s.
        Play.Run(0.4f);
        Assert.Equal(health, tile.health);

        // Nothing is left that can burn.
        grid.SpawnFire();
        // The second SpawnFire adds no new fire, so tile 4 stays the only one burning.
        Assert.Single(Play.Tiles(), it => it.fireIntensity > 0);
    }

    [Fact]
    public void AFactorySpawnsStormyCloudsDamagesItsNeighboursAndBurnsDownToGrowableWasteland()
    {
        Play.Load("Game", "DDD\nD1D\nDDD");
        Play.Run(0.05f);
        var grid = GameController.Instance.tileGrid;
        var factory = grid.GetTile(4);
        grid.SpawnFactory();
        Assert.Equal(Tile.TileType.factory, factory.Type);
        // Spawning the factory gives the cloud maker three stormy clouds as children.
        Assert.Equal(3, GameController.Instance.cloudMaker.transform.childCount);

        Play.Run(0.5f);
        // The neighbours above and below, tiles 1 and 7, each lose about 0.5 in half a second.
        Assert.InRange(grid.GetTile(1).health, -0.55f, -0.45f);
        Assert.Equal(grid.GetTile(1).health, grid.GetTile(7).health);

        factory.StartFire();
        // Fire turns the factory back into a normal tile at health -1, burning at full intensity.
        Assert.Equal((Tile.TileType.normal, -1f, 1f), (factory.Type, factory.health, factory.fireIntensity));
        var tree = factory.transform.GetChild(1).GetComponent<SpriteRenderer>();
        // One pour per frame for 60 frames brings health to 1. The second child's tree sprite is
        // checked every frame, so it must show exactly when health is 1.
        for (var i = 0; i < 60; i++)
        {
            factory.PourRain();
            Play.Run(1 / 60f);
            Assert.Equal(factory.health == 1, tree.enabled);
        }

        Assert.Equal(1, factory.health);
    }

    [Theory]
    [InlineData('2', 1, "Win", "you_win")]
    [InlineData('0', 1, "Lose", "you_lose")]
    [InlineData('1', 0, "Lose", "you_lose")]
    public void TreesWinWastelandOrAVanishedCloudLoseAndSpacePlaysAgain(char tiles, float cloudSize, string screen, string sound)
    {
        var game = Play.StartGame(Play.Level(6, 6, tiles));
        game.player.cloudSize = cloudSize;
        var burning = game.tileGrid.GetTile(0);
        burning.fireIntensity = 1;
        Play.Run(0.1f);
        Assert.True(Play.Shown(screen));
        Assert.True(Play.Playing(sound));
        Assert.False(Play.Playing("flying"));
        Assert.False(game.inputEnabled);
        // Tile 0's fire is put out on a win and left burning on a loss, which shows the game
        // stopped.
        Assert.Equal(screen == "Win" ? 0 : 1, burning.fireIntensity);

        Play.Press(KeyCode.Space);
        Play.Run(0.6f);
        Assert.True(Play.Shown("Logo"));
        Assert.False(Play.Shown(screen));
    }

    [Fact]
    public void EscapeQuits()
    {
        Play.Load("Game");
        Play.Run(0.05f);
        // Press runs one frame with the key down, which is enough to request quitting.
        Play.Press(KeyCode.Escape);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void SoundsPlayAndStopByName()
    {
        Play.Load("Game");
        Play.Run(0.05f);
        SoundManager.Play("electric");
        Assert.True(Play.Playing("electric"));
        SoundManager.Stop("electric");
        Assert.False(Play.Playing("electric"));
    }

    [Fact]
    public void SimpleAnimCyclesItsSpritesAtItsFrameRate()
    {
        Play.Load("Title");
        var go = new GameObject("Anim");
        var renderer = go.AddComponent<SpriteRenderer>();
        var anim = go.AddComponent<SimpleAnim>();
        anim.sprites = new List<Sprite> { new Sprite("a"), new Sprite("b"), new Sprite("c") };
        anim.fps = 10;
        // At 10 fps, 9 frames (0.15 s) give index 1, "b". At 0.35 s the index is 3, which wraps to
        // "a". At 0.45 s it is 4, giving "b" again.
        Play.Run(0.15f);
        Assert.Equal("b", renderer.sprite.name);
        Play.Run(0.2f);
        Assert.Equal("a", renderer.sprite.name);
        Play.Run(0.1f);
        Assert.Equal("b", renderer.sprite.name);
    }

    [Fact]
    public void TheWalkerWalksOneUnitASecondTheWayItsAnimationShows()
    {
        Play.Load("Title");
        Play.Run(1 / 60f);
        var walker = GameObject.Find("Walker");
        var start = walker.transform.position;
        // The state string is read before the second of walking, so it names the direction the
        // walk must follow.
        var state = walker.GetComponent<Animator>().state;
        Play.Run(1);
        Assert.Matches("^walk_[0-3]$", state);
        // The character after "walk_" picks the direction: 0 up, 1 right, 2 down, 3 left, one unit
        // each.
        var expected = new[] { new Vector3(0, 1), new Vector3(1, 0), new Vector3(0, -1), new Vector3(-1, 0) }[state[5] - '0'];
        Assert.Equal(0, (walker.transform.position - start - expected).magnitude, 3);
    }

    [Fact]
    public void ChangeCameraBGPicksARandomColour()
    {
        Play.Load("Game");
        Play.Run(0.05f);
        GameController.Instance.ChangeCameraBG();
        var first = Camera.main.backgroundColor;
        GameController.Instance.ChangeCameraBG();
        // Two calls in a row are expected to give different colours.
        Assert.NotEqual(first, Camera.main.backgroundColor);
    }

    [Fact]
    public void ShowSmoothFadesInOutRetargetedOrAtOnceAndDOWidthAndDOHeightResize()
    {
        Play.Load("Title");
        var group = new GameObject("Group").AddComponent<CanvasGroup>();
        group.gameObject.SetActive(false);
        group.alpha = 0;
        var results = new List<bool>();
        group.ShowSmooth(true, 1, results.Add);
        Play.Run(0.5f);
        Assert.InRange(group.alpha, 0.4f, 0.6f);
        // Retargeting in the middle of a fade turns it around from about 0.5, and a fade to hidden
        // also deactivates the object.
        group.ShowSmooth(false, 0.5f, results.Add);
        Play.Run(1.1f);
        Assert.Equal((0f, false), (group.alpha, group.gameObject.activeSelf));
        group.ShowSmooth(whenDone: results.Add);
        // The default duration finishes within 0.6 s.
        Play.Run(0.6f);
        Assert.Equal(1, group.alpha);
        group.ShowSmooth(false);
        // A hide followed at once by a show ends shown and active, so the later call wins.
        group.ShowSmooth();
        Play.Run(0.6f);
        Assert.Equal((1f, true), (group.alpha, group.gameObject.activeSelf));
        // A duration of 0 applies at once, with no frame needed.
        group.ShowSmooth(false, 0, results.Add);
        Assert.Equal((0f, false), (group.alpha, group.gameObject.activeSelf));
        Assert.Equal(new[] { false, false, true, false }, results);

        var rect = new GameObject("Rect").AddComponent<RectTransform>();
        rect.DOWidth(100, 0.5f);
        rect.DOHeight(50, 0.5f);
        Play.Run(0.6f);
        Assert.Equal((100f, 50f), (rect.rect.width, rect.rect.height));
    }

    [Fact]
    public void ObjectHelpersFindRelativesAndChangeVectors()
    {
        Play.Load("Title");
        var root = new GameObject("Root");
        var group = root.AddComponent<CanvasGroup>();
        var child = new GameObject("Child");
        child.transform.SetParent(root.transform);
        child.AddComponent<AudioSource>();
        var grandchild = new GameObject("Grandchild");
        grandchild.transform.SetParent(child.transform);
        grandchild.AddComponent<AudioSource>();
        Assert.Same(root, child.Parent());
        Assert.Same(group, grandchild.GetComponentInAncestors<CanvasGroup>());
        Assert.Null(grandchild.GetComponentInAncestors<Camera>());
        // Only the child's AudioSource is found; the grandchild's is not.
        Assert.Single(root.GetComponentsInImmediateChildren<AudioSource>());

        root.transform.DestroyChildren();
        // The children are detached at once, but the objects are gone only after the next frame.
        Assert.Equal(0, root.transform.childCount);
        Play.Run(1 / 60f);
        Assert.False(Play.Shown("Child"));

        Assert.Equal(new Vector2(3, 5), new Vector2(1, 2).Add(2, 3));
        // A null part keeps that part of the vector, so only y changes to 5.
        Assert.Equal(new Vector3(1, 5, 3), new Vector3(1, 2, 3).Modify(null, 5, null));
        var rect = root.AddComponent<RectTransform>().TranslateAnchored(1, 2);
        Assert.Equal(new Vector2(1, 2), rect.anchoredPosition);
    }

    [Fact]
    public void TileStylesAreFoundByNameAndVariation()
    {
        Play.Load("Game");
        // The variation count is already there right after Load, before any frame runs.
        Assert.Equal(2, TileStyles.Instance.GetVariationCount("grass"));
        Play.Run(0.05f);
        // Styles are keyed as name, underscore, variation.
        Assert.Equal(("grass", 1), (TileStyles.Instance.Styles["grass_1"].name, TileStyles.Instance.Styles["grass_1"].variation));
        Assert.Equal((2, 1, 0), (TileStyles.Instance.GetVariationCount("grass"), TileStyles.Instance.GetVariationCount("decoration"), TileStyles.Instance.GetVariationCount("factory")));
        Assert.Contains(new[] { 4, 5 }.Random(), new[] { 4, 5 });
    }

    [Fact]
    public void ForEachWalksEveryIndexFirstDimensionFastestAndTheComparerMatchesIdentity()
    {
        var visited = new List<string>();
        new int[2, 3].ForEach((array, index) => visited.Add(string.Join(",", index)));
        // For a 2 by 3 array, the first index changes fastest: (0,0), (1,0), then (0,1).
        Assert.Equal(new[] { "0,0", "1,0", "0,1", "1,1", "0,2", "1,2" }, visited);
        // An array with an empty first dimension has no elements, so the callback never runs.
        new int[0, 3].ForEach((array, index) => visited.Add("empty"));
        Assert.Equal(6, visited.Count);

        var comparer = new DeepCopy.ReferenceEqualityComparer();
        // new string makes a separate instance on each call, so two equal texts that are not the
        // same object compare unequal.
        var text = new string('a', 3);
        Assert.True(comparer.Equals(text, text));
        Assert.False(comparer.Equals(text, new string('a', 3)));
    }
}
