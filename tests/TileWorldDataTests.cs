/*
 * Each test fills one row of a fresh Tilemap with named TerrainTiles, wraps it in TileWorldData
 * and checks how that grid reports tile types, walkability and per-cell flags.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

/// <summary>
/// The rules of the level's logic grid, which every walk, range and push reads.
/// </summary>
public class TileWorldDataTests
{
    /// <summary>
    /// Places names[i] at cell (i,0); a null entry leaves that cell empty, so tests can probe a
    /// cell with no tile between filled ones.
    /// </summary>
    private static TileWorldData Build(params string[] names)
    {
        Tilemap tilemap = new GameObject("Tilemap").AddComponent<Tilemap>();
        for (int x = 0; x < names.Length; x++)
        {
            if (names[x] != null)
            {
                tilemap.SetTile(new Vector3Int(x, 0), new TerrainTile { name = names[x] });
            }
        }
        return new TileWorldData(tilemap);
    }

    [Fact]
    public void TypeComesFromTheTileNameAndIsNoneElsewhere()
    {
        // The four recognised names map to their types, while the empty cell, the unknown names at
        // x=5 and x=6, and (0,1) off the built row all read None.
        TileWorldData data = Build("Grass", "Water", "Wall", "Ice", null, "Lava", "1");

        Assert.Equal(TileType.Grass, data.GetTileTypeAt(new Vector2Int(0, 0)));
        Assert.Equal(TileType.Water, data.GetTileTypeAt(new Vector2Int(1, 0)));
        Assert.Equal(TileType.Wall, data.GetTileTypeAt(new Vector2Int(2, 0)));
        Assert.Equal(TileType.Ice, data.GetTileTypeAt(new Vector2Int(3, 0)));
        Assert.Equal(TileType.None, data.GetTileTypeAt(new Vector2Int(4, 0)));
        Assert.Equal(TileType.None, data.GetTileTypeAt(new Vector2Int(5, 0)));
        Assert.Equal(TileType.None, data.GetTileTypeAt(new Vector2Int(6, 0)));
        Assert.Equal(TileType.None, data.GetTileTypeAt(new Vector2Int(0, 1)));
    }

    [Fact]
    public void OnlyFreeGrassAndIceAreWalkable()
    {
        TileWorldData data = Build("Grass", "Water", "Wall", "Ice", null, "Grass");
        // Marks the second Grass cell as taken by a cat, so it must read unwalkable despite its
        // terrain.
        data.SetTileStateFlagAt(new Vector2Int(5, 0), TileStateFlag.OccupiedByCat, true);

        // Seven cells, one past the last tile, so x=6 checks a cell the tilemap never set.
        bool[] walkable = new bool[7];
        for (int x = 0; x < walkable.Length; x++)
        {
            walkable[x] = data.IsWalkable(new Vector2Int(x, 0));
        }
        Assert.Equal(new[] { true, false, false, true, false, false, false }, walkable);
    }

    [Fact]
    public void FlagsAreSetAndClearedPerCell()
    {
        TileWorldData data = Build("Grass", "Grass");
        Vector2Int cell = new Vector2Int(0, 0);

        data.SetTileStateFlagAt(cell, TileStateFlag.OccupiedByCat, true);
        Assert.True(data.GetTileStateFlagAt(cell, TileStateFlag.OccupiedByCat));
        // The neighbouring cell stays clear, showing a flag touches only the cell it was set on.
        Assert.False(data.GetTileStateFlagAt(new Vector2Int(1, 0), TileStateFlag.OccupiedByCat));

        data.SetTileStateFlagAt(cell, TileStateFlag.OccupiedByCat, false);
        Assert.False(data.GetTileStateFlagAt(cell, TileStateFlag.OccupiedByCat));
    }
}
