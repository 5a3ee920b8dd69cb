using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The game keeps its scene in static fields, as the engine does, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starting a level in the host, and reading what the game shows on it.
/// </summary>
public static class Play
{
    public static LevelHost Start(params string[] map)
    {
        LevelHost host = LevelHost.Load(map);
        host.RunFrames(0.1f);
        return host;
    }

    /// <summary>
    /// The cells where copies of the named highlight prefab stand.
    /// </summary>
    public static HashSet<Vector2Int> Highlighted(string prefab)
    {
        HashSet<Vector2Int> cells = new HashSet<Vector2Int>();
        foreach (SpriteRenderer renderer in Object.FindObjectsOfType<SpriteRenderer>())
        {
            if (renderer.gameObject.name == prefab + "(Clone)")
            {
                cells.Add((Vector2Int)Find.s_theGrid.WorldToCell(renderer.transform.position));
            }
        }
        return cells;
    }

    public static HashSet<Vector2Int> Cells(params (int, int)[] cells)
    {
        HashSet<Vector2Int> set = new HashSet<Vector2Int>();
        foreach ((int x, int y) in cells)
        {
            set.Add(new Vector2Int(x, y));
        }
        return set;
    }
}
