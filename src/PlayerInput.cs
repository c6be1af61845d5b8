/*
 * Moves, animates and rains from the player's cloud. Each Update derives the shadow scale and
 * sprite from cloudSize, damps the velocity and adds stick input, keeps the camera view and the
 * body inside the grid's Boundary, and while Jump is held rains on tiles below while shrinking the
 * cloud. While a storm is active, it randomly sets tiles near the cloud on fire. setSize caps the
 * size at cloudSizeMax and starts a storm; setStorm starts one on every third call; StormOff ends
 * a storm after a fixed delay. GameController reads cloudSize to detect a loss, and its
 * inputEnabled flag gates movement and rain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerInput : MonoBehaviour
{
    private Rigidbody2D rb;
    private Camera gameCam;

    // for animation
    public List<Sprite> heroSprites;
    /// <summary>
    /// Indexed as rainWidth * 4 + frame, so at least 12 rain sprites are needed; heroSprites needs
    /// 10, since the hero index goes up to 9.
    /// </summary>
    public List<Sprite> rainSprites;
    /// <summary>
    /// Stays in [0, 4); its integer part picks the rain frame.
    /// </summary>
    private float rainPhase = 0;

    private int shadowSize;
    private SpriteRenderer m_SpriteRenderer;
    private SpriteRenderer m_SpriteRendererRain;
    private SpriteRenderer m_SpriteRendererShadow;
    private bool rainActive = false;
    private bool stormActive = false;
    private int stormType = 0;
    /// <summary>
    /// Counts setStorm calls; a storm fires each time it reaches 3.
    /// </summary>
    private int stormCount = 0;
    private GameObject rain;
    private GameObject shadow;
    private GameObject storm;
    /// <summary>
    /// controlSensitivity is acceleration at full stick; brakeSensitivity is the fraction of
    /// velocity removed per second.
    /// </summary>
    public float controlSensitivity = 2;
    public float brakeSensitivity = 8;
    /// <summary>
    /// Drives the sprite, shadow scale and rain width, and falls while raining; GameController ends
    /// the game when it reaches 0.
    /// </summary>
    public float cloudSize = 1;
    public float cloudSizeMax = 3;
    /// <summary>
    /// Cloud size lost per second of rain; at 0.1 a size-1 cloud lasts 10 seconds of rain.
    /// </summary>
    public float rainSensitivity = 0.1f;
    public float groundWidth = 32;
    public float groundHeight = 18;
    /// <summary>
    /// The grid boundary, read once in Start.
    /// </summary>
    private Rect rect;
    private Vector3 rainInitPos;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();

        // GameObject.Find only returns active objects, so Rain and Shadow must be active when this
        // runs.
        rain = GameObject.Find("Rain");

        shadow = GameObject.Find("Shadow");

        // Child 2 is the storm visual, hidden until stormActive is set.
        storm = transform.GetChild(2).gameObject;
        storm.SetActive(false);

        rainInitPos = rain.transform.localPosition;


        gameCam = Camera.main;
        // Boundary is built from sizes and offsets that TileGrid.Start sets, so this relies on
        // that Start having run first.
        rect = GameController.Instance.tileGrid.Boundary;

        m_SpriteRenderer = GetComponent<SpriteRenderer>();
        m_SpriteRendererRain = rain.GetComponent<SpriteRenderer>();

        // Rain draws just under the cloud (9 under 10), and the shadow draws far below both.
        m_SpriteRendererRain.sortingOrder = 9;
        m_SpriteRenderer.sprite = heroSprites[0];
        m_SpriteRenderer.sortingOrder = 10;

        m_SpriteRendererShadow = shadow.GetComponent<SpriteRenderer>();
        m_SpriteRendererShadow.sortingOrder = 1;

    }

    void Update()
    {

        shadowSize = (int)cloudSize;
        shadowSize /= 3;

        //change the shadow
        if (shadowSize < 0)
            shadowSize = 0;
        if (shadowSize > 2)
            shadowSize = 2;

        // Linear in size: size 1 gives scale 1.0, size 3 gives 1.5.
        shadow.transform.localScale = new Vector3(0.75f + cloudSize * 0.25f, 0.75f + cloudSize * 0.25f, 0.75f + cloudSize * 0.25f);


        // for animation

        int spriteIndex = (int)(cloudSize * 3);
        // Index is int(size * 3) - 1, clamped to 0..9: size 1 gives 2, and any size from 3.34
        // upward gives 9, which a storm also forces.
        spriteIndex--;
        if (spriteIndex < 0) spriteIndex = 0;
        if (spriteIndex > 9) spriteIndex = 9;
        if (stormActive) spriteIndex = 9;

        storm.SetActive(stormActive);

        m_SpriteRenderer.sprite = heroSprites[spriteIndex];

        // Multiplies the velocity each frame by 1 - dt * brake; at 60 fps with brake 8 that keeps
        // about 0.87 of the speed per frame.
        rb.velocity *= new Vector2(1 - Time.deltaTime * brakeSensitivity, 1 - Time.deltaTime * brakeSensitivity);

        if (GameController.Instance.inputEnabled)
        {
            // Acceleration is controlSensitivity units a second squared at full stick, whatever the
            // frame rate.
            rb.velocity += new Vector2(controlSensitivity * Time.deltaTime * Input.GetAxis("Horizontal"), controlSensitivity * Time.deltaTime * Input.GetAxis("Vertical"));
        }

        // The camera follows the body, then each axis is clamped so its centre stays half a
        // viewport inside the boundary. For example, with x from -9 to 11 and a viewport 16 wide,
        // the camera's x stays in [-1, 3].
        var camPos = gameCam.transform.position;
        camPos.x = rb.position.x;
        camPos.y = rb.position.y;

        var viewportSizeY = gameCam.orthographicSize * 2;
        var viewportSizeX = viewportSizeY * Screen.width / Screen.height;

        camPos.x = Mathf.Max(rect.x + viewportSizeX / 2, camPos.x);
        camPos.x = Mathf.Min(rect.right - viewportSizeX / 2, camPos.x);
        camPos.y = Mathf.Max(rect.y + viewportSizeY / 2, camPos.y);
        camPos.y = Mathf.Min(rect.bottom - viewportSizeY / 2, camPos.y);

        gameCam.transform.position = camPos;

        var rbPos = rb.transform.position;
        var rbVel = rb.velocity;

        // The body is clamped to the boundary, and the velocity on any clamped axis is zeroed so
        // it doesn't keep pushing past the edge.
        if (rbPos.x < rect.x)
        {
            rbPos.x = rect.x;
            rbVel.x = 0;
        }
        if (rbPos.y < rect.y)
        {
            rbPos.y = rect.y;
            rbVel.y = 0;
        }
        if (rbPos.x > (rect.x + rect.width))
        {
            rbPos.x = rect.x + rect.width;
            rbVel.x = 0;
        }
        if (rbPos.y > (rect.y + rect.height))
        {
            rbPos.y = rect.y + rect.height;
            rbVel.y = 0;
        }

        rb.transform.position = rbPos;
        rb.velocity = rbVel;

        // rain is falling

        if (GameController.Instance.inputEnabled)
        {
            // Rain is on from Jump press to Jump release, swapping the rain and flying sounds at
            // each edge.
            if (Input.GetButtonDown("Jump"))
            {
                rainActive = true;

                SoundManager.Play("rain");
                SoundManager.Stop("flying");
            }
            if (Input.GetButtonUp("Jump"))
            {
                rainActive = false;
                SoundManager.Play("flying");
                SoundManager.Stop("rain");
            }
        }
        else
        {
            // With input disabled, rain is forced off and both sounds are stopped every frame.
            rainActive = false;

            SoundManager.Stop("flying");
            SoundManager.Stop("rain");

        }

        rain.SetActive(rainActive);

        if (rainActive)
        {

            // rainWidth is int(size) - 1, clamped to 0..2, and picks a row of four rain frames;
            // size 2.5 gives row 1.
            int rainWidth = (int)cloudSize;

            rainWidth--;
            if (rainWidth < 0) rainWidth = 0;
            if (rainWidth > 2) rainWidth = 2;

            // At 25 per second, the four frames cycle every 0.16 s.
            rainPhase += Time.deltaTime * 25;
            if (rainPhase >= 4)
                rainPhase -= 4;

            m_SpriteRendererRain.sprite = rainSprites[rainWidth * 4 + (int)rainPhase];

            // Rains on rainWidth+2 tiles in a row, offset from the cloud to sit under the drawn
            // rain: 2 tiles at size below 2, up to 4 at size 3 or more.
            for (var i = 0; i <= rainWidth + 1; ++i)
            {
                // Tiles start 2 units left of and 3.5 below the cloud; positions off the grid
                // return null and are skipped.
                Tile rainTile = GameController.Instance.tileGrid.GetTileOnWorldPos(rb.position + new Vector2(-2 + i, -3.5f));
                if (rainTile != null)
                {
                    rainTile.PourRain();
                }
            }

            // Rain is paid for in size every frame it falls, whether or not any tile was hit.
            cloudSize -= rainSensitivity * Time.deltaTime;

        }

        if (stormActive)
        {
            // About one frame in ten lights a tile at a random point within 1.5 of the rain point;
            // a further 25% chance also lights the tile at the rain point itself.
            if (UnityEngine.Random.Range(0, 10) == 0)
            {
                float hw = 1.5f;

                Tile rainTile = GameController.Instance.tileGrid.GetTileOnWorldPos(rb.position + new Vector2(-2 + Random.Range(-hw, hw), -3.5f + Random.Range(-hw, hw)));
                if (rainTile != null)
                {
                    rainTile.StartFire();
                }

                if (Random.Range(0.0f, 1.0f) > 0.75f)
                {

                    rainTile = GameController.Instance.tileGrid.GetTileOnWorldPos(rb.position + new Vector2(-2, -3.5f));
                    if (rainTile != null)
                    {
                        rainTile.StartFire();
                    }

                }

            }
        }

        // animation

        if (cloudSize < 0.25f)
            m_SpriteRenderer.enabled = UnityEngine.Random.Range(0.0f, 0.25f) > cloudSize ? false : true;
        else
            m_SpriteRenderer.enabled = true;

        // Above this, a cloud smaller than 0.25 flickers, hidden with probability (0.25 - size) /
        // 0.25, for example 60% of frames at size 0.1; this clamp keeps the size from going below
        // zero.
        if (cloudSize < 0)
            cloudSize = 0;

    }

    public float getSize()
    {
        return cloudSize;

    }
    /// <summary>
    /// Values at or above the cap are set to cloudSizeMax and start a storm. Each such call starts
    /// its own StormOff timer, and the first timer to finish clears stormActive.
    /// </summary>
    public void setSize(float s)
    {
        if (s >= cloudSizeMax)
        {
            s = cloudSizeMax;

            stormActive = true;
            stormType = 0;

            StartCoroutine(StormOff());

        }

        cloudSize = s;

    }

    /// <summary>
    /// Plays the storm sound, waits 4.23 s, ends the storm, and sets a size still at 3 or more to
    /// 3.23.
    /// </summary>
    IEnumerator StormOff()
    {
        SoundManager.Play("electric");

        yield return new WaitForSeconds(4.23f);
        stormActive = false;

        if (cloudSize >= 3)
            cloudSize = 3.23f;
    }

    /// <summary>
    /// Subtracting 3 instead of zeroing keeps the count exact; calls 3, 6, 9 each start a storm.
    /// </summary>
    public void setStorm()
    {
        stormCount++;
        if (stormCount < 3) return;

        stormCount -= 3;

        stormActive = true;
        stormType = 1;
        StartCoroutine(StormOff());
    }
}
