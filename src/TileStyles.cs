/*
 * Holds the inspector-set tile styles, indexed by "name_variation", plus a per-name count that
 * Tile uses to pick a random variation. Styles, GetVariationCount and Start all build the
 * dictionaries on first use, so Tile.ChangeToType can rely on them before this Start runs. Also
 * holds the tree, decoration and factory sprite pools, and the small dictionary and list helpers
 * used across the game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TileStyles : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it exists before any Start.
    /// </summary>
    public static TileStyles Instance { get; private set; }

    [SerializeField] private List<TileStyle> styles;
    private Dictionary<string, TileStyle> stylesDict;
    private Dictionary<string, int> variationCount;

    public List<Sprite> treeSprites;
    public List<Sprite> decorationSprites;
    public Sprite factorySprite;

    public Dictionary<string, TileStyle> Styles {
        get
        {
            if (stylesDict == null)
            {
                LoadDict();
            }

            return stylesDict;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        if (stylesDict == null)
        {
            LoadDict();
        }
    }

    private void LoadDict()
    {
        stylesDict = new Dictionary<string, TileStyle>(styles.Count);
        variationCount = new Dictionary<string, int>();
        foreach (var style in styles)
        {
            // A later entry with the same name and variation replaces the earlier one.
            stylesDict[style.name + "_" + style.variation] = style;
            // GetSafe gives 0 for an unseen name, so the first style of a name counts as 1.
            variationCount[style.name] = variationCount.GetSafe(style.name) + 1;
        }
    }

    public int GetVariationCount(string name)
    {
        if (variationCount == null)
        {
            LoadDict();
        }

        // An unknown name gives 0.
        return this.variationCount.GetSafe(name);
    }
}

[Serializable]
public class TileStyle
{
    public string name;
    public int variation;

    public Sprite wastelandSprite;
    public Sprite wastelandWetSprite;
    public Sprite healthySprite;
    public Sprite healthyWetSprite;
}

public static class CollectionExtensions
{
    /// <summary>
    /// Returns the type's default for a missing key instead of throwing.
    /// </summary>
    public static TValue GetSafe<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dict, TKey key)
    {
        return dict.TryGetValue(key, out var value) ? value : default;
    }

    /// <summary>
    /// Uniform pick from the shared generator; an empty list gives index 0 and the lookup fails.
    /// </summary>
    public static T Random<T>(this IReadOnlyList<T> list)
    {
        return list[GameController.random.Next(0, list.Count)];
    }
}
