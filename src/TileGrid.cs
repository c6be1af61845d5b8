/*
 * Builds the map from levelFile, one tile per character, centred on the origin, and keeps the
 * tiles in a row-major list with row 0 at the top. It maps world positions to tiles, reports tree
 * and wasteland ratios to GameController, places random fires and factories, and applies factory
 * damage to neighbouring tiles.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileGrid : MonoBehaviour
{
    public int SizeX { get; private set; }
    public int SizeY { get; private set; }

    /// <summary>
    /// Half the grid span minus half a tile, so tile centres are symmetric about 0; SizeX 20 gives
    /// 10.64, with centres from -10.64 to 10.64.
    /// </summary>
    private float offsetX;
    private float offsetY;

    [SerializeField] private Tile tilePrefab;
    private List<Tile> tiles;

    [SerializeField] private TextAsset levelFile;

    void Start()
    {
        // Removing CR and trailing newlines keeps CRLF files and blank last lines from adding
        // rows.
        var lines = levelFile.text.Replace("\r", string.Empty).TrimEnd('\n').Split('\n');
        // Width comes from the first line; shorter lines would go out of range.
        SizeX = lines[0].Length;
        SizeY = lines.Length;

        offsetX = SizeX * Tile.width * 0.5f - Tile.width * 0.5f;
        offsetY = SizeY * Tile.height * 0.5f - Tile.height * 0.5f;

        int defaultOrder = -1000;

        tiles = new List<Tile>(SizeX * SizeY);
        for (var y = 0; y < SizeY; y++)
        {
            for (var x = 0; x < SizeX; x++)
            {
                var c = lines[y][x];
                // Y decreases with the row, so the first text line is the top row.
                var tile = Instantiate(tilePrefab, new Vector3(-offsetX + Tile.width * x, offsetY - Tile.height * y, 0),
                    Quaternion.identity, transform);
                // '0' is wasteland (-1), '1' is grass (0), '2' is a tree (1), 'D' is decoration,
                // and any other character gets a random -1, 0 or 1.
                if (c == '0')
                {
                    tile.ChangeToType(Tile.TileType.normal, -1, -1f, 0.0f);
                }
                else if (c == '1')
                {
                    tile.ChangeToType(Tile.TileType.normal, -1, 0f, 0.0f);
                }
                else if (c == '2')
                {
                    tile.ChangeToType(Tile.TileType.normal, -1, 1f, 0.0f);
                }
                else if (c == 'D')
                {
                    tile.ChangeToType(Tile.TileType.decoration, -1, 0f, 0.0f);
                }
                else
                {
                    tile.ChangeToType(Tile.TileType.normal, -1, GameController.random.Next(-1, 2), 0.0f);
                }

                // Must equal the list position, since GetTile and DamageTilesAround index the list
                // with it.
                tile.index = y * SizeX + x;

                tile.SetOrder(defaultOrder + tile.index);

                tiles.Add(tile);
            }
        }
    }

    /// <summary>
    /// Starts at the grid's outer left and bottom edges and extends 2 units past the right edge and
    /// 3 above the top; for SizeX 20, x runs from -11.2 to 13.2.
    /// </summary>
    public Rect Boundary
    {
        get
        {
            var halfX = Tile.width * 0.5f;
            var halfY = Tile.height * 0.5f;
            return new Rect(-offsetX - halfX, -offsetY - halfY, SizeX * Tile.width + 1f * 2f, SizeY * Tile.height + 1.5f * 2f);
        }
    }

    public Tile GetTile(int index)
    {
        if (index < 0 || index >= tiles.Count)
        {
            return null;
        }

        return tiles[index];
    }

    /// <summary>
    /// Rounds to the nearest tile centre; for SizeX 20, x = 1 gives (1 + 10.64) / 1.12 = 10.39,
    /// which is column 10.
    /// </summary>
    public Tile GetTileOnWorldPos(Vector3 pos)
    {
        // Add in Tile.width/height offset, since world position of the top-left corner is
        // (-offsetX - halfX, offsetY + halfY) but position of the tile at (0, 0) is (-offsetX, offsetY).
        var x = Mathf.RoundToInt((pos.x + offsetX) / Tile.width);
        // Sign flipped because rows run downward.
        var y = Mathf.RoundToInt((-pos.y + offsetY) / Tile.height);

        if (x < 0 || x >= SizeX || y < 0 || y >= SizeY)
        {
            return null;
        }

        return tiles[y * SizeX + x];
    }

    public class TileStats
    {
        public float treesRatio;
        public float wastelandRatio;
    }

    /// <summary>
    /// Health below 0 counts as wasteland and health of 1 or more as a tree; values in [0, 1) count
    /// as neither. With no tiles both ratios are NaN and fail every threshold.
    /// </summary>
    public TileStats GetTileStats()
    {
        var completeTiles = 0;
        var badTiles = 0;
        foreach (var tile in tiles)
        {
            if (tile.health < 0f)
            {
                badTiles += 1;
            }

            if (tile.health >= 1f)
            {
                completeTiles += 1;
            }
        }

        return new TileStats
        {
            treesRatio = (float)completeTiles / tiles.Count,
            wastelandRatio = (float)badTiles / tiles.Count,
        };
    }

    /// <summary>
    /// Two passes: count normal, unburning tiles, pick one uniformly, then walk again to reach it.
    /// Does nothing when there are none.
    /// </summary>
    public void SpawnFire()
    {
        var candidatesCount = 0;
        foreach (var it in tiles)
        {
            if (it.Type == Tile.TileType.normal && it.fireIntensity == 0f)
            {
                candidatesCount += 1;
            }
        }

        if (candidatesCount == 0)
        {
            return;
        }

        var candidateIndex = GameController.random.Next(0, candidatesCount);
        var currentCandidateIndex = 0;
        foreach (var it in tiles)
        {
            if (it.Type == Tile.TileType.normal && it.fireIntensity == 0f)
            {
                if (currentCandidateIndex == candidateIndex)
                {
                    it.StartFire();
                    break;
                }

                currentCandidateIndex += 1;
            }
        }
    }

    /// <summary>
    /// Only the fire is cleared; health lost to burning stays lost.
    /// </summary>
    public void PutOutFires()
    {
        foreach (var it in tiles)
        {
            if (it.fireIntensity > 0f)
            {
                it.fireIntensity = 0f;
            }
        }
    }

    /// <summary>
    /// Same uniform pick as SpawnFire; the chosen tile becomes variation 0, health -1, and is no
    /// longer normal, so it can't be picked again.
    /// </summary>
    public void SpawnFactory()
    {
        var candidatesCount = 0;
        foreach (var it in tiles)
        {
            if (it.Type == Tile.TileType.normal && it.fireIntensity == 0f)
            {
                candidatesCount += 1;
            }
        }

        if (candidatesCount == 0)
        {
            return;
        }

        var candidateIndex = GameController.random.Next(0, candidatesCount);
        var currentCandidateIndex = 0;
        foreach (var it in tiles)
        {
            if (it.Type == Tile.TileType.normal && it.fireIntensity == 0f)
            {
                if (currentCandidateIndex == candidateIndex)
                {
                    it.ChangeToType(Tile.TileType.factory, 0, -1f, 0f);
                    break;
                }

                currentCandidateIndex += 1;
            }
        }
    }

    /// <summary>
    /// Damages two tiles to the left and right and three above and below, ten in all; GetTile
    /// returns null for indices off the list.
    /// </summary>
    public void DamageTilesAround(Tile tile)
    {
        var n = tile.index;
        int[] indices = new[]
        {
            // left
            n-1, n-2,

            // right
            n+1, n+2, 
            
            // up
            n - SizeX,
            n - SizeX - 1,
            n - SizeX + 1,

            // down
            n + SizeX,
            n + SizeX - 1,
            n + SizeX + 1,
        };
        foreach (var ind in indices)
        {
            // For example, with SizeX 10 and n = 20 (column 0), n - 1 = 19 is column 9, a distance
            // of 9, so it is skipped.
            var t = GetTile(ind);
            // Offsets that wrap past a row edge land more than two columns away on maps over four
            // columns wide.
            if (t == null || Mathf.Abs(ind % SizeX - n % SizeX) > 2) continue;
            t.Damage();
        }
    }
}
