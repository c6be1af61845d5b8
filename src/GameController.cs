/*
 * Runs the game as a small state machine: intro screens, play, game over, then loading. Start sets
 * Instance and goes straight to play or through the intro, and Update dispatches on the state each
 * frame while also quitting on Escape. During play, two coroutines ask the tile grid for new fires
 * and factories on fixed timers, and UpdateGame checks the cloud size and the tile ratios to
 * decide a win or loss. Ending the game clears inputEnabled, which PlayerInput reads each frame to
 * stop movement and rain. Jump on the end screen then fades out and reloads the "Game" scene.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// A loss once this share of tiles has negative health, compared against
    /// TileStats.wastelandRatio.
    /// </summary>
    const float loseConditionWastelandRatio = 0.45f;
    const float winConditionTreesRatio = 0.55f;
    /// <summary>
    /// Seconds between timed fire spawns and factory spawns; each timer waits a full interval
    /// before its first spawn.
    /// </summary>
    private const float baseFireSpawnRate = 5f;
    private const float factorySpawnRate = 60f;
    /// <summary>
    /// One generator shared by Tile, TileGrid and CollectionExtensions, so every random pick draws
    /// from the same sequence.
    /// </summary>
    public static readonly System.Random random = new System.Random();

    private enum GameState
    {
        intro, game, gameOver, loading,
    }

    /// <summary>
    /// Assigned in Start rather than Awake.
    /// </summary>
    public static GameController Instance { get; private set; }

    [SerializeField] private GameObject scene;

    [SerializeField] private CanvasGroup logoScreen;
    [SerializeField] private CanvasGroup titleScreen;
    [SerializeField] private CanvasGroup controlsScreen;
    [SerializeField] private CanvasGroup winScreen;
    [SerializeField] private CanvasGroup loseScreen;
    [SerializeField] private CanvasGroup fader;

    public TileGrid tileGrid;
    public PlayerInput player;
    public CloudsMaker cloudMaker;

    private float fireSpawnRate = baseFireSpawnRate;
    /// <summary>
    /// Starting in loading means Update handles nothing but Escape until Start picks intro or game.
    /// </summary>
    private GameState state = GameState.loading;

    /// <summary>
    /// PlayerInput checks this every frame before applying stick input or starting rain.
    /// </summary>
    public bool inputEnabled;

    private static bool skipIntro = false; 

    void Start()
    {
        Instance = this;
        Cursor.visible = false;
        inputEnabled = true;
        if (skipIntro)
        {
            StartGame();
        }
        else
        {
            StartIntro();
        }
    }

    void Update()
    {
        // Loading matches no branch, so after a restart is requested only Escape is still handled.
        if (state == GameState.intro)
        {
            UpdateIntro();
        }
        else if (state == GameState.game)
        {
            UpdateGame();
        }
        else if (state == GameState.gameOver)
        {
            UpdateGameOver();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    private void UpdateIntro()
    {
        // Only the first active screen in this chain reacts, so one key press advances exactly one
        // step: logo, title, controls, game.
        if (logoScreen.gameObject.activeSelf)
        {
            if (Input.anyKeyDown || Input.GetButtonDown("Jump"))
            {
                logoScreen.gameObject.SetActive(false);
                titleScreen.gameObject.SetActive(true);
                // Child 1 of the title screen fades in over 3 s after a 1 s delay; the video end
                // handler in StartIntro does the same.
                var name = titleScreen.transform.GetChild(1).GetComponent<CanvasGroup>();
                name.DOFade(endValue: 1f, duration: 3f).SetDelay(1f);
            }
        }
        else if (titleScreen.gameObject.activeSelf)
        {
            if (Input.anyKeyDown || Input.GetButtonDown("Jump"))
            {
                controlsScreen.ShowSmooth();
                titleScreen.ShowSmooth(false);
            }
        }
        else if (controlsScreen.gameObject.activeSelf)
        {
            if (Input.anyKeyDown || Input.GetButtonDown("Jump"))
            {
                // StartGame switches the state to game, so from the next frame Update runs
                // UpdateGame instead of this method.
                StartGame();
                controlsScreen.ShowSmooth(false);
            }
        }
    }

    private void UpdateGame()
    {
        // Checked first, so an empty cloud loses even when the tree ratio would win in the same
        // frame.
        if (player.cloudSize <= 0)
        {
            GotoLoseScreen();
            print("cloud size death");
            return;
        }

        var stats = tileGrid.GetTileStats();
        // The win is tested before the wasteland ratio, so a grid that meets both thresholds at
        // once counts as a win.
        if (stats.treesRatio >= winConditionTreesRatio)
        {
            GotoWinScreen();
            return;
        }

        if (stats.wastelandRatio >= loseConditionWastelandRatio)
        {
            print("too much wasteland");
            GotoLoseScreen();
            return;
        }
    }

    IEnumerator FireSpawnCoroutine()
    {
        // The state is read before each wait, so the first fire comes fireSpawnRate seconds after
        // the game starts.
        while (state == GameState.game)
        {
            yield return new WaitForSeconds(fireSpawnRate);
            tileGrid.SpawnFire();
        }
    }

    IEnumerator FactorySpawnCoroutine()
    {
        while (state == GameState.game)
        {
            // StartGame also spawns one factory at once, so the first timed one is the second
            // factory.
            yield return new WaitForSeconds(factorySpawnRate);

            tileGrid.SpawnFactory();
        }
    }

    private void UpdateGameOver()
    {
         // Only Jump restarts, and switching to loading at once keeps later presses from starting
         // a second fade.
         if (Input.GetButtonDown("Jump"))
        {
            fader.ShowSmooth(whenDone: x =>
            {
                Camera.main.backgroundColor = Color.black;
                SceneManager.LoadScene("Game");
            });
            state = GameState.loading;
        }
    }

    private void StartIntro()
    {
        // The gameplay root stays inactive through the intro and is turned on by StartGame.
        scene.SetActive(false);
        state = GameState.intro;
        logoScreen.gameObject.SetActive(true);
        var video = logoScreen.GetComponentInChildren<VideoPlayer>();
        // When the logo video ends, it moves to the title screen just as a key press on the logo
        // would.
        video.loopPointReached += (vp) =>
        {
            logoScreen.gameObject.SetActive(false);
            titleScreen.gameObject.SetActive(true);
            var name = titleScreen.transform.GetChild(1).GetComponent<CanvasGroup>();
            name.DOFade(endValue: 1f, duration: 3f).SetDelay(1f);
        };

        StartCoroutine(WaitForVideoReady(video));
    }

    /// <summary>
    /// Polls once per frame until the player reports playing, waits another 0.1 s, and only then
    /// enables the RawImage, so the image stays hidden until then.
    /// </summary>
    private IEnumerator WaitForVideoReady(VideoPlayer video)
    {
        // apparently video.isPrepared means "can play", not "did start playing"
        while (!video.isPlaying)
        {
            yield return null;
        }

        // add some more delay
        yield return new WaitForSeconds(0.1f);

        // now enable the image
        video.GetComponent<RawImage>().enabled = true;
    }

    private void StartGame()
    {
        Camera.main.backgroundColor = Util.ColorFromHex(0x423B34FF);
        scene.SetActive(true);
        inputEnabled = true;
        // The state must be game before the coroutines start, because their loops exit at once
        // otherwise.
        state = GameState.game;
        StartCoroutine(FireSpawnCoroutine());
        StartCoroutine(FactorySpawnCoroutine());
        tileGrid.SpawnFactory();
    }

    private void GotoLoseScreen()
    {
        // Both ending paths stop the rain and flying loops; with inputEnabled false, PlayerInput
        // also keeps stopping them each frame.
        SoundManager.Play("you_lose");

        SoundManager.Stop("rain");
        SoundManager.Stop("flying");
        state = GameState.gameOver;
        loseScreen.ShowSmooth();
        inputEnabled = false;
    }

    private void GotoWinScreen()
    {
        // Fires are put out only on a win; the lose screen leaves them burning.
        tileGrid.PutOutFires();
        SoundManager.Play("you_win");

        SoundManager.Stop("rain");
        SoundManager.Stop("flying");
        state = GameState.gameOver;
        winScreen.ShowSmooth();
        inputEnabled = false;
    }

    public void ChangeCameraBG()
    {
        Camera.main.backgroundColor = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
    }
}
