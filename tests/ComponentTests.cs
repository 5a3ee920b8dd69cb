/*
 * Checks the scene's helper components one per test, each starting from EngineLoop.Reset, with
 * private fields wired through LevelHost.Set and behavior driven by EngineLoop.RunFrame. Results
 * are read back from engine state: mixer values, source clips, transform positions and the
 * tilemap's active flag. Two tests also capture console output to check logged errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Tilemaps;
using Xunit;

/// <summary>
/// One test a job of the scene's other components, each on its own game objects under the
/// engine's frame loop.
/// </summary>
public class ComponentTests
{
    /// <summary>
    /// Returns everything the action writes to the console; the finally block puts the old writer
    /// back even if the action throws, so later output is not swallowed.
    /// </summary>
    private static string CaptureConsole(Action action)
    {
        TextWriter original = Console.Out;
        StringWriter captured = new StringWriter();
        Console.SetOut(captured);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(original);
        }
        return captured.ToString();
    }

    [Fact]
    public void AudioManagerSetsTheMixerInDecibelsAndPlaysSoundsByName()
    {
        EngineLoop.Reset();
        GameObject gameObject = new GameObject("AudioManager");
        AudioManager manager = gameObject.AddComponent<AudioManager>();
        AudioMixer mixer = new AudioMixer();
        AudioClip hiss = new AudioClip("Hiss", 1f);
        AudioClip theme = new AudioClip("Theme", 60f);
        AudioSource music = gameObject.AddComponent<AudioSource>();
        AudioSource[] effects = { gameObject.AddComponent<AudioSource>(), gameObject.AddComponent<AudioSource>() };
        LevelHost.Set(manager, "mixer", mixer);
        LevelHost.Set(manager, "music", new[] { new Sound { name = "Theme", clip = theme } });
        LevelHost.Set(manager, "sounds", new[] { new Sound { name = "Hiss", clip = hiss } });
        LevelHost.Set(manager, "musicAudioSource", music);
        LevelHost.Set(manager, "sfxAudioSources", effects);
        // One frame lets the manager wake before instance is checked with the engine's overloaded
        // ==.
        EngineLoop.RunFrame(LevelHost.c_frameTime);
        Assert.True(AudioManager.instance == manager);

        // Each expected level is 20·log10 of its fraction: 0.5 gives −6.02 dB, 1 gives 0 dB and
        // 0.1 gives −20 dB.
        manager.SetVolume(0.5f, 1f, 0.1f);
        float master, musicVolume, sfx;
        Assert.True(mixer.GetFloat("MasterVolume", out master));
        Assert.True(mixer.GetFloat("MusicVolume", out musicVolume));
        Assert.True(mixer.GetFloat("SFXVolume", out sfx));
        Assert.Equal(-6.02f, master, 2);
        Assert.Equal(0f, musicVolume, 2);
        Assert.Equal(-20f, sfx, 2);

        // Playing the same clip twice must occupy both effect sources, so the second play lands on
        // effects[1].
        manager.PlaySFX("Hiss");
        manager.PlaySFX("Hiss");
        Assert.True(effects[0].isPlaying && effects[1].isPlaying);
        Assert.Same(hiss, effects[1].clip);
        manager.PlayMusic("Theme");
        Assert.Same(theme, music.clip);
        Assert.True(music.isPlaying);

        string log = CaptureConsole(() => manager.PlaySFX("Purr"));
        Assert.Contains("[error] --== Sound Effect Not Found ==--", log);
        Assert.DoesNotContain("[sound]", log);
    }

    [Fact]
    public void ConverterPlacesAPrefabPerSquareOrCircleTileAndHidesTheTilemap()
    {
        EngineLoop.Reset();
        Tilemap tilemap = new GameObject("Tilemap").AddComponent<Tilemap>();
        tilemap.SetTile(new Vector3Int(0, 0), new TerrainTile { name = "Square" });
        tilemap.SetTile(new Vector3Int(0, 1), new TerrainTile { name = "Triangle" });
        tilemap.SetTile(new Vector3Int(1, 0), new TerrainTile { name = "Circle" });
        tilemap.SetTile(new Vector3Int(1, 1), new TerrainTile { name = "Square" });
        tilemap.SetTile(new Vector3Int(2, 1), new TerrainTile { name = "Circle" });
        GameObject square = new GameObject("Square");
        GameObject circle = new GameObject("Circle");
        EngineLoop.MakePrefab(square);
        EngineLoop.MakePrefab(circle);
        TilemapToObjectConverter converter = new GameObject("Converter").AddComponent<TilemapToObjectConverter>();
        LevelHost.Set(converter, "squarePrefab", square);
        LevelHost.Set(converter, "circlePrefab", circle);
        LevelHost.Set(converter, "levelTilemap", tilemap);

        // The conversion runs in the first frame; the captured log must hold the error for the
        // triangle tile.
        string log = CaptureConsole(() => EngineLoop.RunFrame(LevelHost.c_frameTime));

        // The placed objects live in a private field, so reflection reads them.
        List<GameObject> tiles = (List<GameObject>)typeof(TilemapToObjectConverter)
            .GetField("tiles", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .GetValue(converter);
        // The painted cells span x 0 to 2 and y 0 to 1, so cellBounds is 3 by 2 and six slots are
        // expected. The asserted slots follow index = x · 2 + y: the triangle at (0,1) gives null
        // at 1, the empty (2,0) gives null at 4, and the circle at (2,1) sits at 5.
        Assert.Equal(6, tiles.Count);
        Assert.Null(tiles[4]);
        Assert.Equal(new Vector3(2, 1), tiles[5].transform.position);
        Assert.Equal("Square(Clone)", tiles[0].name);
        Assert.Null(tiles[1]);
        Assert.Equal("Circle(Clone)", tiles[2].name);
        Assert.Equal(new Vector3(1, 0), tiles[2].transform.position);
        Assert.Equal(new Vector3(1, 1), tiles[3].transform.position);
        Assert.Contains("[error] Error: Tile could not find corresponding prefab", log);
        Assert.False(tilemap.gameObject.activeSelf);
    }

    [Fact]
    public void FloatingBobsAroundItsStartHeight()
    {
        EngineLoop.Reset();
        GameObject gameObject = new GameObject("Float");
        gameObject.transform.position = new Vector3(4, 2);
        gameObject.AddComponent<Floating>().floatStrength = 0.5f;

        // The expected height reads Time.time after the loop, so the check does not depend on the
        // length of a frame.
        for (int frame = 0; frame < 40; frame++)
        {
            EngineLoop.RunFrame(LevelHost.c_frameTime);
        }

        Assert.Equal(2 + Math.Sin(Time.time) * 0.5, gameObject.transform.position.y, 4);
        Assert.Equal(4f, gameObject.transform.position.x);
    }

    [Fact]
    public void CatMullFollowsTheCurveAndRaisesItsMaskEveryFourthLoop()
    {
        Vector2 p0 = new Vector2(0, 0), p1 = new Vector2(1, 2), p2 = new Vector2(3, 1), p3 = new Vector2(4, 4);
        // A Catmull-Rom segment passes through its middle control points, so t = 0 must give p1
        // and t = 1 must give p2.
        Assert.Equal(new Vector3(1, 2), CatMull.Catmull(p0, p1, p2, p3, 0f));
        Assert.Equal(new Vector3(3, 1), CatMull.Catmull(p0, p1, p2, p3, 1f));

        EngineLoop.Reset();
        GameObject mask = new GameObject("Mask");
        mask.transform.position = new Vector3(0, 3);
        GameObject particle = new GameObject("Particle");
        CatMull catMull = particle.AddComponent<CatMull>();
        LevelHost.Set(catMull, "listOfPositions", new Vector3[] { p0, p1, p2, p3 });
        LevelHost.Set(catMull, "layerMask", mask);

        // The fourth segment starts at the first point, one loop's step to the left.
        bool passedFirstPoint = false;
        for (int frame = 0; frame < 60 * 13; frame++)
        {
            EngineLoop.RunFrame(LevelHost.c_frameTime);
            // Only the first 60 * 4 frames count, and |= keeps the flag once the particle comes
            // within 0.001 of (−4, 0); the Vector2 cast drops z.
            passedFirstPoint |= frame < 60 * 4 && ((Vector2)particle.transform.position - new Vector2(-4, 0)).magnitude < 0.001f;
        }

        Assert.True(passedFirstPoint);
        Assert.Equal(6f, mask.transform.position.y);
    }
}
