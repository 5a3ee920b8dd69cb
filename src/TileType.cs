/// <summary>
/// Grass is zero and None is 4, so default(TileType) is Grass, not None.
/// </summary>
public enum TileType { Grass, Water, Wall, Ice, None }
