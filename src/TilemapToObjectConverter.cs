using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Converts visual tilemap into prefab of game logic tilemap
/// </summary>
///
public class TilemapToObjectConverter : MonoBehaviour
{
    [Header("Prefabs corresponding to each tile in tile map")]
    [SerializeField]
    private GameObject squarePrefab;

    [SerializeField]
    private GameObject circlePrefab;

    [Header("Tilemap object in scene")]
    [SerializeField]
    private Tilemap levelTilemap;

    [SerializeField]
    private List<GameObject> tiles = new List<GameObject>();

    /// <summary>
    /// Simply instantiate all tiles in scene based on position of tile and name of tile
    /// </summary>
    private void Start()
    {
        // Cells are visited column by column from the bounds' minimum corner; the xMax and yMax
        // ends are exclusive, so a 3x2 bounds box yields six cells.
        for (int x = levelTilemap.cellBounds.x; x < levelTilemap.cellBounds.xMax; x++)
        {
            for (int y = levelTilemap.cellBounds.y; y < levelTilemap.cellBounds.yMax; y++)
            {
                TileBase currTile = levelTilemap.GetTile(new Vector3Int(x, y));

                GameObject tile = null;
                // Prefabs are picked by the tile asset's name, so renaming a tile asset needs a
                // new case here; an empty cell gives a null tile and no prefab.
                switch (currTile == null ? null : currTile.name)
                {
                    case null:
                        break;
                    case "Square":
                        tile = Instantiate(squarePrefab, new Vector3(x, y), Quaternion.identity);
                        break;
                    case "Circle":
                        tile = Instantiate(circlePrefab, new Vector3(x, y), Quaternion.identity);
                        break;
                    default: Debug.LogError("Error: Tile could not find corresponding prefab");
                        break;
                }

                // Unmatched names still add a null entry, so the list keeps one slot per cell.
                tiles.Add(tile);
            }
        }

        // Hide tilemap area as all prefabs have been instantiated already
        levelTilemap.gameObject.SetActive(false);
    }

    private void Update()
    {
        
    }
}
