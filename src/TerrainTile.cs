/*
 * A tilemap tile asset that only stores a serialized terrain type.
 */
using UnityEngine;
using UnityEngine.Tilemaps;


public class TerrainTile : TileBase
{
    [SerializeField] private TerrainType terrainType;
}
