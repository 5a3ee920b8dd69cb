/*
 * Each test builds a level from text rows with Play.Start, drives it by tapping grid cells or
 * ending the turn, then checks cat positions and turn state. The asserts read the top string as
 * the highest row, so in a grid of n rows string index i is y = n - 1 - i.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of walking and shoving that the jobs rest on.
/// </summary>
public class RuleTests
{
    [Fact]
    public void AShoveStopsBeforeAWallOrACatAndRunsOneTileFurtherForEachIceTile()
    {
        LevelHost host = Play.Start(
            "#########",
            "#HV.#####",
            "#HV.V...#",
            "#HV**...#",
            "#########");

        // Row y=3 ends in a wall, y=2 in a cat at (4,2) and y=1 in two ice tiles; each pass picks
        // the hero at (1,row) and shoves the villain at (2,row).
        for (int row = 3; row >= 1; row--)
        {
            host.Tap(1, row, 0.1f);
            host.Tap(2, row, 0.5f);
        }

        Assert.Equal(new Vector2Int(3, 3), host.Level.GetVillainCats()[0].GridPosition);
        Assert.Equal(new Vector2Int(3, 2), host.Level.GetVillainCats()[1].GridPosition);
        // From x=2, the y=1 villain runs past ice at (3,1) and (4,1) to (6,1), four tiles on;
        // index 2 is left unchecked.
        Assert.Equal(new Vector2Int(6, 1), host.Level.GetVillainCats()[3].GridPosition);

        // A shove of one tile onto ice, with a wall behind, leaves the villain there and idle.
        host = Play.Start(
            "H##",
            "V##",
            "*H.",
            "###");
        host.Tap(0, 3, 0.1f);
        host.Tap(0, 2, 0.5f);

        Assert.Equal(new Vector2Int(0, 1), host.Level.GetVillainCats()[0].GridPosition);
        Assert.Equal(new Vector2Int(1, 1), host.Level.GetHeroCats()[1].GridPosition);
    }

    [Fact]
    public void AWalkGoesAroundWater()
    {
        LevelHost host = Play.Start(
            "#####",
            "#..V#",
            "#H~.#",
            "#####");
        Cat hero = host.Level.GetHeroCats()[0];

        host.Tap(1, 1);
        // A step through water at (2,1) would be as short as the route via (1,2), so reaching
        // (2,2) undrowned shows the walk avoided the water.
        host.Tap(2, 2, 1f);

        Assert.Equal(new Vector2Int(2, 2), hero.GridPosition);
        Assert.False(hero.m_drowned);
    }

    [Fact]
    public void AVillainThatCannotReachItsTileGivesUpAndTheNextTakesItsTurn()
    {
        LevelHost host = Play.Start(
            "#####",
            "##H##",
            "#V.##",
            "#####",
            "#V.##",
            "#####");

        host.Tap(2, 4);
        host.Tap(2, 3);
        host.End();

        // Once the hero stands at (2,3), the first villain stays at (1,3) and the second steps
        // from (1,1) to (2,1) before play returns on turn 2.
        Assert.Equal(new Vector2Int(1, 3), host.Level.GetVillainCats()[0].GridPosition);
        Assert.Equal(new Vector2Int(2, 1), host.Level.GetVillainCats()[1].GridPosition);
        Assert.True(host.Level.PlayerTurn);
        Assert.Equal("Turn: 2", host.TurnCounter.text);
    }
}
