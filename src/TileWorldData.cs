using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// The level's logic grid: the type of every cell, read once from the tilemap, and the state
/// flags that the cats set on the cells.
/// </summary>
public class TileWorldData
{
    private Dictionary<Vector2Int, TileType> m_tileTypes = new Dictionary<Vector2Int, TileType>();
    private Dictionary<Vector2Int, TileStateFlag> m_tileStates = new Dictionary<Vector2Int, TileStateFlag>();

    /// <summary>
    /// A cell's type is the one named like its tile asset; any other name is None. TerrainType is
    /// not used, since its numbers differ from TileType's.
    /// </summary>
    public TileWorldData(Tilemap tilemap)
    {
        BoundsInt bounds = tilemap.cellBounds;
        for (int x = bounds.x; x < bounds.xMax; x++)
        {
            for (int y = bounds.y; y < bounds.yMax; y++)
            {
                TileBase tile = tilemap.GetTile(new Vector3Int(x, y));
                if (tile != null && Enum.IsDefined(typeof(TileType), tile.name))
                {
                    m_tileTypes[new Vector2Int(x, y)] = (TileType)Enum.Parse(typeof(TileType), tile.name);
                }
            }
        }
    }

    /// <summary>
    /// None for a cell with no tile and for a cell outside the map.
    /// </summary>
    public TileType GetTileTypeAt(Vector2Int position)
    {
        TileType type;
        return m_tileTypes.TryGetValue(position, out type) ? type : TileType.None;
    }

    /// <summary>
    /// Grass or ice with no cat on it: the tiles a path may go through.
    /// </summary>
    public bool IsWalkable(Vector2Int position)
    {
        TileType type = GetTileTypeAt(position);
        return (type == TileType.Grass || type == TileType.Ice) &&
               !GetTileStateFlagAt(position, TileStateFlag.OccupiedByCat);
    }

    public bool GetTileStateFlagAt(Vector2Int position, TileStateFlag flag)
    {
        TileStateFlag state;
        return m_tileStates.TryGetValue(position, out state) && (state & flag) != 0;
    }

    /// <summary>
    /// Sets or clears the given flag on the cell, leaving its other flags as they are.
    /// </summary>
    public void SetTileStateFlagAt(Vector2Int position, TileStateFlag flag, bool value)
    {
        TileStateFlag state;
        m_tileStates.TryGetValue(position, out state);
        m_tileStates[position] = value ? state | flag : state & ~flag;
    }
}
