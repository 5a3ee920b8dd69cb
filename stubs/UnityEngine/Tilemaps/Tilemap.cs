// Stand-in for the Unity engine: tile assets and the tilemap that they are painted on.
using System;
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    /// <summary>
    /// A tile asset, known by its name.
    /// </summary>
    public abstract class TileBase : ScriptableObject
    {
    }

    /// <summary>
    /// Tiles painted on cells.
    /// </summary>
    public class Tilemap : Component
    {
        private readonly Dictionary<(int, int, int), TileBase> m_tiles = new Dictionary<(int, int, int), TileBase>();

        /// <summary>
        /// The smallest box holding every painted cell, its max ends exclusive.
        /// </summary>
        public BoundsInt cellBounds
        {
            get
            {
                if (m_tiles.Count == 0)
                {
                    return new BoundsInt();
                }
                int xMin = int.MaxValue, yMin = int.MaxValue, xMax = int.MinValue, yMax = int.MinValue;
                foreach ((int x, int y, int z) in m_tiles.Keys)
                {
                    xMin = Math.Min(xMin, x);
                    yMin = Math.Min(yMin, y);
                    xMax = Math.Max(xMax, x);
                    yMax = Math.Max(yMax, y);
                }
                return new BoundsInt(new Vector3Int(xMin, yMin), new Vector3Int(xMax - xMin + 1, yMax - yMin + 1, 1));
            }
        }

        /// <summary>
        /// Paints the tile on the cell; null clears it.
        /// </summary>
        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile == null)
            {
                m_tiles.Remove((position.x, position.y, position.z));
            }
            else
            {
                m_tiles[(position.x, position.y, position.z)] = tile;
            }
        }

        /// <summary>
        /// The tile on the cell, or null.
        /// </summary>
        public TileBase GetTile(Vector3Int position)
        {
            return m_tiles.TryGetValue((position.x, position.y, position.z), out TileBase tile) ? tile : null;
        }
    }
}
