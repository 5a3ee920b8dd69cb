/*
 * Each test plays a short level through LevelHost by tapping cells, ending turns and running
 * frames, then checks cats, highlights, animator flags and screens. Each map is drawn as text for
 * Play.Start, with '#' walls, 'H' heroes, 'V' villains, '.' floor, '~' water and '*' ice. A cell's
 * x is its column and y counts up from the bottom line, so in a five-line map the second line is y
 * = 3.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// One test a job of the level, played through the host as a user plays it.
/// </summary>
public class JobTests
{
    [Fact]
    public void LevelStartRegistersCatsAndAimsEachVillainAtATileItCanReach()
    {
        LevelHost host = Play.Start(
            "#####",
            "#V..#",
            "#####",
            "#H..#",
            "#####");

        Assert.Single(host.Level.GetHeroCats());
        Assert.Single(host.Level.GetVillainCats());
        Assert.Equal(CatTurnState.PollInput, host.Level.GetHeroCats()[0].GetTurnState());
        Assert.True(host.FinishTurnButton.activeSelf);
        // Both reachable tiles lie to the right, drawn as 180 degrees less the art's 90.
        SpriteRenderer arrow = Array.Find(Object.FindObjectsOfType<SpriteRenderer>(), r => r.gameObject.name == "Arrow");
        Assert.True(arrow.enabled);
        Quaternion rotation = arrow.transform.rotation;
        // For a rotation about z alone, z = sin(θ/2) and w = cos(θ/2), so 2·atan2(z, w) in degrees
        // recovers the arrow's angle.
        Assert.Equal(90.0, 2 * Math.Atan2(rotation.z, rotation.w) * 180 / Math.PI, 3);
    }

    [Fact]
    public void SelectingAHeroHighlightsItsRangeAndAdjacentVillainsUntilTappedAgain()
    {
        LevelHost host = Play.Start(
            "#######",
            "#..#..#",
            "#~.HV.#",
            "#..#..#",
            "#######");

        // The hero at (3,2) should reach the floor within two steps around the walls at (3,3) and
        // (3,1), but not the water at (1,2) or cells past the villain at (4,2).
        host.Tap(3, 2);
        Assert.Equal(Play.Cells((2, 2), (2, 3), (2, 1)), Play.Highlighted("GreenHighlight"));
        Assert.Equal(Play.Cells((4, 2)), Play.Highlighted("RedHighlight"));

        host.Tap(3, 2);
        Assert.Empty(Play.Highlighted("GreenHighlight"));
        Assert.Empty(Play.Highlighted("RedHighlight"));
    }

    [Fact]
    public void AHeroWalksAroundAWallAndFallsAsleepWithNoVillainInReach()
    {
        LevelHost host = Play.Start(
            "#######",
            "#.#..V#",
            "#H#.H.#",
            "#.....#",
            "#######");
        Cat hero = host.Level.GetHeroCats()[0];

        // Sent from (1,2) to (2,1), the hero must go down to (1,1) first because (2,2) is a wall;
        // visited keeps each cell once, in the order first reached.
        host.Tap(1, 2);
        host.Tap(2, 1, 0f);
        List<Vector2Int> visited = new List<Vector2Int>();
        for (int frame = 0; frame < 60; frame++)
        {
            host.RunFrames(LevelHost.c_frameTime);
            if (!visited.Contains(hero.GridPosition))
            {
                visited.Add(hero.GridPosition);
            }
        }

        Assert.Equal(new[] { new Vector2Int(1, 2), new Vector2Int(1, 1), new Vector2Int(2, 1) }, visited);
        Assert.True(hero.m_exhausted);
        Assert.Equal(CatTurnState.Idle, hero.GetTurnState());

        // Moved away from one villain and next to another, only the new one can be shoved.
        host = Play.Start(
            "########",
            "#V.....#",
            "#H..V..#",
            "########");
        hero = host.Level.GetHeroCats()[0];
        // The hero starts at (1,1) under the villain at (1,2) and moves to (3,1), beside the
        // villain at (4,1); tapping (1,2) afterwards must leave it unexhausted.
        host.Tap(1, 1);
        host.Tap(3, 1, 1f);
        host.Tap(1, 2, 0.1f);
        Assert.False(hero.m_exhausted);
        Assert.Equal(Play.Cells((4, 1)), Play.Highlighted("RedHighlight"));
    }

    [Fact]
    public void AShovedVillainSlidesOverIceDrownsAndTheLastOneGoneWinsTheLevel()
    {
        LevelHost host = Play.Start(
            "#######",
            "#HV**~#",
            "#######");
        Cat hero = host.Level.GetHeroCats()[0];
        Cat villain = host.Level.GetVillainCats()[0];

        // The villain at (2,1) slides over the ice at (3,1) and (4,1) into the water at (5,1), yet
        // it stays in the villain list and the end screen stays hidden until another second has
        // run.
        host.Tap(1, 1);
        host.Tap(2, 1, 1f);
        Assert.Equal(new Vector2Int(5, 1), villain.GridPosition);
        Assert.True(villain.GetComponent<Animator>().GetBool("drowned"));
        Assert.Single(host.Level.GetVillainCats());
        Assert.False(host.EndScreen.activeSelf);

        host.RunFrames(1f);
        Assert.Empty(host.Level.GetVillainCats());
        // After that second the villain is destroyed, so it compares equal to null through the
        // engine's ==.
        Assert.True(villain == null);
        Assert.True(hero.m_exhausted);
        Assert.True(host.EndScreen.activeSelf);
        Assert.False(host.LoseScreen.activeSelf);
        Assert.False(host.FinishTurnButton.activeSelf);
    }

    [Fact]
    public void FinishingTheTurnShowsTheNoticeAndHandsTheTurnToTheVillainsAndBack()
    {
        LevelHost host = Play.Start(
            "#######",
            "#H.#.V#",
            "#######");
        UnityEngine.UI.Image notice = host.Notice.GetComponent<UnityEngine.UI.Image>();

        // The wall at (3,1) leaves the villain at (5,1) only one cell to step to, (4,1); the
        // counter reads 1 during the villains' turn and 2 once the player's turn returns.
        host.End(0.5f);
        Assert.False(host.FinishTurnButton.activeSelf);
        Assert.True(host.Notice.IsRunning());
        Assert.Equal("EnemyTurn", notice.sprite.name);
        Assert.Equal("Turn: 1", host.TurnCounter.text);

        host.RunFrames(4.5f);
        Assert.Equal(new Vector2Int(4, 1), host.Level.GetVillainCats()[0].GridPosition);
        Assert.Equal("Turn: 2", host.TurnCounter.text);
        Assert.Equal("YourTurn", notice.sprite.name);
        Assert.True(host.Level.PlayerTurn);
        Assert.True(host.FinishTurnButton.activeSelf);
    }

    [Fact]
    public void AVillainWalksToItsTileAndShovesTheLastHeroIntoWaterWhichLosesTheLevel()
    {
        LevelHost host = Play.Start(
            "#######",
            "#V.H.~#",
            "#######");
        Cat hero = host.Level.GetHeroCats()[0];

        host.End();

        // The villain steps from (1,1) to (2,1), beside the hero at (3,1), and the shove carries
        // the hero over (4,1) into the water at (5,1).
        Assert.Equal(new Vector2Int(2, 1), host.Level.GetVillainCats()[0].GridPosition);
        Assert.Equal(new Vector2Int(5, 1), hero.GridPosition);
        Assert.True(hero.m_drowned);
        Assert.True(host.LoseScreen.activeSelf);
        Assert.False(host.EndScreen.activeSelf);
        Assert.False(host.FinishTurnButton.activeSelf);
        // The drowned hero bobs around its starting height.
        Assert.Equal(3 + Math.Sin(Time.time) * 0.25, hero.transform.position.y, 4);
    }

    [Fact]
    public void WaitingVillainsAndFinishedHeroesShowSleep()
    {
        LevelHost host = Play.Start(
            "######",
            "#H..V#",
            "#H####",
            "######");
        Cat villain = host.Level.GetVillainCats()[0];
        Cat hero = host.Level.GetHeroCats()[0];

        // Right after the start the waiting villain at (4,2) is expected to show sleep already.
        Assert.True(villain.GetComponent<Animator>().GetBool("tired"));
        Assert.True(villain.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.False(hero.GetComponent<Animator>().GetBool("exhausted"));

        // The hero at (1,2) moves to (2,2), where no villain is beside it.
        host.Tap(1, 2);
        host.Tap(2, 2);
        Assert.True(hero.GetComponent<Animator>().GetBool("exhausted"));
        Assert.True(hero.GetComponentInChildren<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void OnlyTheLastTouchThatBeganInAFrameIsTakenAndTheFrameEndClearsIt()
    {
        LevelHost host = Play.Start(
            "#####",
            "#H.V#",
            "#####");

        Input.touches = new[]
        {
            new Touch { position = new Vector2(3, 3), phase = TouchPhase.Began },
            new Touch { position = new Vector2(5, 3), phase = TouchPhase.Began },
            new Touch { position = new Vector2(3, 3), phase = TouchPhase.Moved },
        };
        host.Level.OnTouched();
        // Of the two touches that began, the later one at x = 5 is expected; the moved touch is
        // ignored.
        Assert.Equal(5f, Find.s_touchInput.JustTouched().m_touch.position.x);

        host.RunFrames(LevelHost.c_frameTime);
        Assert.Null(Find.s_touchInput.JustTouched());
        Assert.True(Find.s_selectedCat == null);
    }
}
