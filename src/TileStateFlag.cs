/// <summary>
/// Tile state is a bit set marked with the Flags attribute, so its values can be combined.
/// </summary>
[System.Flags]
public enum TileStateFlag {
    /// <summary>
    /// Bit 0 has value 1, leaving zero to mean that no flag is set.
    /// </summary>
    OccupiedByCat = 1 << 0,
}
