/*
 * One grid cell: its type (normal, decoration or factory), a health from -1 to 1, and a fire
 * intensity. Negative health is wasteland, and exactly 1 shows a tree. Rain first lowers fire and
 * then raises health, fire on a dry tile lowers health, and factories damage their neighbours
 * through TileGrid. A tile counts as wet until 0.5 s after its last rain, after which partial
 * health is snapped down. ChangeToType caches the child renderers and picks the style; TileGrid
 * calls it right after Instantiate, so Start finds initialized set and skips its random default.
 */
using UnityEngine;

public class Tile : MonoBehaviour
{
    /// <summary>
    /// Per-second rates: rain changes fire or health by 4.5, so wasteland at -1 reaches 1 in about
    /// 0.44 s of rain; fire removes 0.5 health, taking a tree to -1 in 4 s.
    /// </summary>
    protected static float rainSpeed = 4.5f;
    protected static float fireSpeed = 0.5f;
    protected static float factoryDamageSpeed = 1.0f;

    public enum TileType
    {
        normal, decoration, factory
    }

    public TileType Type => type;

    private TileType type;
    private TileStyle style;

    public float health;
    public float fireIntensity;

    private int variation;
    /// <summary>
    /// Row-major position set by TileGrid; DamageTilesAround works out neighbours from it.
    /// </summary>
    public int index;

    private SpriteRenderer background;
    private SpriteRenderer tileSprite;
    private SpriteRenderer fire;

    /// <summary>
    /// World size of a cell; TileGrid spaces tiles and maps positions with these.
    /// </summary>
    public const float width = 1.12f;
    public const float height = 1.12f;

    private bool initialized = false;
    private bool canHaveTree = true;

    /// <summary>
    /// A nonzero lastRainTime means rain is recent; MaybeResetIncompleteRainState sets it back to
    /// 0.
    /// </summary>
    protected bool Wet => lastRainTime != 0;
    protected bool Dry => lastRainTime == 0;

    protected float lastRainTime = 0;

    protected void Start()
    {
        // This is needed because Start() might execute immediately
        // after prefab was instantiated so we can't easily pass the parameters.
        if (initialized) return;

        // Random health of -1, 0 or 1, since Next's upper bound is exclusive.
        ChangeToType(TileType.normal, -1, GameController.random.Next(-1, 2), 0f);
    }

    protected void Update()
    {
        // Runs first so this frame's visuals already reflect an expired wet state.
        MaybeResetIncompleteRainState();

        // Fire only hurts a dry tile and never dies out on its own; health floors at -1.
        if (fireIntensity > 0 && Dry)
        {
            health -= fireSpeed * Time.deltaTime;
            if (health < -1f)
            {
                health = -1f;
            }
        }
        if (type == TileType.factory)
        {
            // A factory damages its neighbours every frame it exists.
            GameController.Instance.tileGrid.DamageTilesAround(this);
        }
        UpdateVisuals();
    }

    /// <summary>
    /// Called by TileGrid for factory neighbours: 1 health per second, so a tree at 1 becomes
    /// wasteland just over 1 s later.
    /// </summary>
    public void Damage()
    {
        health -= factoryDamageSpeed * Time.deltaTime;
        if (health < -1)
        {
            health = -1;
        }
    }

    protected void UpdateVisuals()
    {
        Sprite backgroundSprite;
        if (health >= 0)
        {
            backgroundSprite = Wet ? style.healthyWetSprite : style.healthySprite;    
        }
        else
        {
            backgroundSprite = Wet ? style.wastelandWetSprite : style.wastelandSprite;
        }

        if (background.sprite != backgroundSprite)
        {
            background.sprite = backgroundSprite;
        }

        if (fireIntensity > 0 && !fire.enabled)
        {
            fire.enabled = true;
        }
        else if (fireIntensity == 0 && fire.enabled)
        {
            fire.enabled = false;
        }

        // Trees show only at exactly 1, which PourRain's clamp or the initial value can produce;
        // decoration and factory sprites always show. Only a tree appearing plays a pop, pop_1 to
        // pop_3.
        if (!canHaveTree || (canHaveTree && health == 1f))
        {
            if (!tileSprite.enabled)
            {
                if (canHaveTree) SoundManager.Play("pop_" + GameController.random.Next(1,4));
                tileSprite.enabled = true;
            }
        }
        if (canHaveTree && health < 1f && tileSprite.enabled)
        {
            tileSprite.enabled = false;
        }
    }

    public void SetOrder(int order)
    {
        // All backgrounds share the lowest order; trees and fire are ordered by tile index, so
        // later rows draw over earlier ones.
        background.sortingOrder = -1000;
        tileSprite.sortingOrder = order;
        fire.sortingOrder = order;
    }

    public void PourRain()
    {
        // Starts or extends the wet window that MaybeResetIncompleteRainState checks.
        lastRainTime = Time.timeSinceLevelLoad;

        // Rain must put out the fire before it can raise health.
        if (fireIntensity > 0)
        {
            fireIntensity -= rainSpeed * Time.deltaTime;
            if (fireIntensity < 0)
            {
                fireIntensity = 0;
            }
        }
        else
        {
            health += rainSpeed * Time.deltaTime;
            // Normal tiles cap at 1; decoration and factory tiles cap at 0, so they never count as
            // trees in GetTileStats.
            if (canHaveTree)
            {
                if (health > 1)
                {
                    health = 1;
                }
            }
            else if (health > 0)
            {
                health = 0;
            }
        }
    }

    public void StartFire()
    {
        // Decoration tiles ignore fire.
        if (type == TileType.normal)
        {
            fireIntensity = 1f;
        }
        if (type == TileType.factory)
        {
            // A burning factory becomes a wasteland tile that is already on fire, and can grow a
            // tree again.
            ChangeToType(TileType.normal, -1, -1f, 1f);
        }
    }

    /// <summary>
    /// After 0.5 s without rain, partial health drops to the level below. For example, -1 rained
    /// for 0.3 s reaches 0.35, then snaps to 0. Only the exact values -1, 0 and 1 survive.
    /// </summary>
    void MaybeResetIncompleteRainState()
    {
        if (lastRainTime == 0) return;
        if (Time.timeSinceLevelLoad - lastRainTime < 0.5f) return;

        if (health > -1 && health < 0)
        {
            health = -1;
        }
        else if (health > 0 && health < 1)
        {
            health = 0;
        }
        lastRainTime = 0;
    }

    /// <summary>
    /// The first call caches children 0, 1 and 2, so it must come before UpdateVisuals or SetOrder.
    /// A variation of -1 picks one at random, and a factory spawns three stormy clouds around
    /// itself.
    /// </summary>
    public void ChangeToType(TileType type, int variation, float health, float fire)
    {
        if (!initialized)
        {
            background = transform.GetChild(0).GetComponent<SpriteRenderer>();
            tileSprite = transform.GetChild(1).GetComponent<SpriteRenderer>();
            this.fire = transform.GetChild(2).GetComponent<SpriteRenderer>();
            initialized = true;
        }
        
        this.type = type;
        this.health = health;
        fireIntensity = fire;
        var name = "grass";
        if (type == TileType.normal)
        {
            name = "grass";
            canHaveTree = true;
            tileSprite.sprite = TileStyles.Instance.treeSprites.Random();
            // A normal tile shows its tree only when health is at least 1.
            tileSprite.enabled = health >= 1;
        }
        else if (type == TileType.decoration)
        {
            name = "decoration";
            canHaveTree = false;
            tileSprite.sprite = TileStyles.Instance.decorationSprites.Random();
        }
        else if (type == TileType.factory)
        {
            name = "decoration";
            canHaveTree = false;
            tileSprite.sprite = TileStyles.Instance.factorySprite;
            var w = 1f;
            GameController.Instance.cloudMaker.NewStormy(transform.position.x - w, transform.position.y);

            GameController.Instance.cloudMaker.NewStormy(transform.position.x + w, transform.position.y + w);
            GameController.Instance.cloudMaker.NewStormy(transform.position.x + w, transform.position.y - w);
        }

        if (variation == -1)
        {
            // The key name_variation must exist in Styles, or the dictionary indexer throws.
            variation = GameController.random.Next(0, TileStyles.Instance.GetVariationCount(name));
        }

        style = TileStyles.Instance.Styles[name + "_" + variation];
        UpdateVisuals();
    }
}
