/// <summary>
/// Grass is value zero, so default(TerrainType) is Grass.
/// </summary>
public enum TerrainType { Grass, Wall, Water }
