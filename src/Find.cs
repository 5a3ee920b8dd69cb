/*
 * Static registry of scene-wide references, most of them filled by Level in Awake; s_selectedCat
 * also works as a single-owner lock, so only one cat acts on input or moves at a time.
 */
using UnityEngine;

public static class Find
{
    public static Camera s_theCamera = null;
    public static Level s_theLevel = null;
    public static TileWorldData s_theTileWorldData = null;
    public static Grid s_theGrid = null;
    public static TouchInput s_touchInput = new TouchInput();
    public static Cat s_selectedCat = null;

    public static GameObject s_greenHighlightedTile = null;
    public static GameObject s_redHighlightedTile = null;
}
