/*
 * Each test boots the game or enters a race through the static Play helpers, feeds typed commands
 * such as "clutch", "gas" and "wait 3", and then reads components found in the loaded scenes. Many
 * expected values are worked out from the same formulas the game should use, for example rpm from
 * speed and gear ratio, or road speed as a fraction of max speed times 30. A change to one of
 * those formulas in the game code has to be made here as well. DriveInGear1 is the shared setup
 * for tests that need a car moving in first gear.
 */
using System.Collections.Generic;
using System.Linq;
using ShiftPattern;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;
using static Play;

/// <summary>Driving, shifting and what the race shows, and the rules under them.</summary>
public class DrivingTests
{
    /// <summary>
    /// The clutch goes in before ShiftTo because with the clutch out the stick cannot enter a slot,
    /// as the stick test shows. Gas is given before the clutch is released, then time passes. The
    /// player car is returned for its readings.
    /// </summary>
    private static PlayerCar DriveInGear1(float seconds)
    {
        ToRace(1);
        Type("clutch");
        ShiftTo(1);
        Type("gas", "clutch off", $"wait {seconds}");
        return Find<PlayerCar>();
    }

    [Fact]
    public void Driving_InGearWithGas_GainsSpeedWithRpmFollowingIt_UpToJustUnderTheLimiter()
    {
        var car = DriveInGear1(3);
        float ratio = Find<PlayerGearShifter>().GetGearRatio(1);

        Assert.InRange(car.speed, 0.5f, 5);
        // Rpm is 1000 plus the speed fraction times 8000 times the gear ratio, checked to one
        // decimal; e.g. speed 2 of max 40 with ratio 3 gives 1000 + 0.05 × 8000 × 3 = 2200.
        Assert.Equal(1000 + car.speed / car.maxSpeed * 8000 * ratio, car.rpm, 1);
        Assert.InRange(car.distanceTravelled, 0.5f, 15);
        Type("wait 40");
        // After 40 more seconds the rpm must sit in a narrow band, so it neither stalls well below
        // the limiter nor passes 8960.
        Assert.InRange(car.rpm, 8900, 8960);
    }

    [Fact]
    public void WithTheClutchIn_TheEngineRevsFreelyAndTheCarCoasts_AndReleasingIntoAnOverRevvingGearCutsSpeed()
    {
        ToRace(1);
        var car = Find<PlayerCar>();
        // Speed is set directly so that coasting can be measured without driving up to 30 first.
        car.speed = 30;
        Type("clutch", "gas", "wait 1");

        // With the clutch in, gas holds rpm near 4000 whatever the speed, and over one second the
        // car loses only a little of its 30.
        Assert.InRange(car.rpm, 3990, 4010);
        Assert.InRange(car.speed, 28.5f, 29.9f);
        ShiftTo(1);
        float before = car.speed;
        Type("clutch off");
        // Releasing into first at this speed halves the speed exactly, to three decimals.
        Assert.Equal(before * 0.5f, car.speed, 3);
    }

    [Fact]
    public void EachRace_GetsAPatternWithThePresetsGearsAndFallingRatios_AndAGearChangeFiresOnGearShift()
    {
        ToRace(1);
        var shifter = Find<PlayerGearShifter>();
        int gears = Find<GameManager>().GetCurrentRaceConfig().numberOfGears;

        // The labels hold gears 1 to N, each once; with 5 gears that is 1, 2, 3, 4, 5.
        Assert.Equal(Enumerable.Range(1, gears), shifter.CurrentGraph.labels.Values.OrderBy(g => g));
        Assert.Equal(shifter.CurrentGraph.center, shifter.CurrentCell);
        // Index 0 is neutral with ratio 0, followed by one ratio per gear, each lower than the one
        // before.
        Assert.Equal(0, shifter.Gears[0]);
        Assert.Equal(gears + 1, shifter.Gears.Length);
        Assert.True(shifter.Gears.Skip(1).Zip(shifter.Gears.Skip(2)).All(p => p.First > p.Second));
        var shifts = new List<int>();
        shifter.OnGearShift += shifts.Add;
        Type("clutch");
        ShiftTo(2);
        ShiftTo(4);
        // Going from 2 to 4 passes through neutral, so the events are 2, 0, 4. The first move out
        // of the centre fires no 0 because the gear was already neutral.
        Assert.Equal(new[] { 2, 0, 4 }, shifts);
    }

    [Fact]
    public void TheStick_SlidesAlongCorridors_AndWithTheClutchOutIsHeldInASlotAndCannotEnterOne()
    {
        ToRace(1);
        var shifter = Find<PlayerGearShifter>();
        // Cells are (row, col), as the tilemap checks below show. Race 1's pattern puts gear 3 at
        // (5,8) and gear 5 at (7,7).
        Assert.Equal(3, shifter.CurrentGraph.labels[new Cell(5, 8)]);
        Assert.Equal(5, shifter.CurrentGraph.labels[new Cell(7, 7)]);

        Type("clutch", "right");
        Assert.Equal(new Cell(5, 7), shifter.CurrentCell);
        // One "up" moves two rows, from (5,7) to (7,7): the stick slides along the corridor until
        // it stops, here in gear 5's slot.
        Type("up");
        Assert.Equal(new Cell(7, 7), shifter.CurrentCell);
        // With the clutch out, "down" cannot pull the stick out of its slot.
        Type("clutch off", "down");
        Assert.Equal(new Cell(7, 7), shifter.CurrentCell);
        Type("clutch", "down", "clutch off", "right");
        Assert.Equal(new Cell(5, 7), shifter.CurrentCell);
        // With the clutch out, the same "up" stops at (6,7), one short of the slot it reached with
        // the clutch in.
        Type("up");
        Assert.Equal(new Cell(6, 7), shifter.CurrentCell);
    }

    [Fact]
    public void TheShifterDisplay_DrawsEachCellsPipe_NumbersEachGearSlot_AndTheKnobFollowsTheStick()
    {
        ToRace(1);
        var graph = Find<PlayerGearShifter>().CurrentGraph;
        var tilemap = Find<Tilemap>();
        // World x is the column and world y is the row, each truncated to an int.
        Vector3Int CellOf(Transform t) => new((int)t.position.x, (int)t.position.y);

        // There is one tile per occupied cell, so no extra or missing pipes.
        Assert.Equal(graph.occupied.Count, tilemap.cells.Count());
        foreach (var (cell, next) in graph.adjacency)
        {
            // Bitmask of links: up 1, down 2, left 4, right 8. A cell linked up and right gives 9,
            // and the tile's sprite must be named after Scenes.Pipes[9].
            int connections = (next.Contains(new Cell(cell.row + 1, cell.col)) ? 1 : 0) + (next.Contains(new Cell(cell.row - 1, cell.col)) ? 2 : 0)
                              + (next.Contains(new Cell(cell.row, cell.col - 1)) ? 4 : 0) + (next.Contains(new Cell(cell.row, cell.col + 1)) ? 8 : 0);
            Assert.Equal(Scenes.Pipes[connections].ToString(), ((Tile)tilemap.GetTile(new Vector3Int(cell.col, cell.row))).sprite.name);
        }
        // Each label must appear as a TextMeshPro child at its own cell, keyed by position, with
        // the gear number as its text.
        Assert.Equal(graph.labels.ToDictionary(l => new Vector3Int(l.Key.col, l.Key.row), l => l.Value.ToString()),
            tilemap.GetComponentsInChildren<TextMeshPro>().ToDictionary(n => CellOf(n.transform), n => n.text));
        Type("clutch");
        ShiftTo(1);
        var cellNow = Find<PlayerGearShifter>().CurrentCell;
        Assert.Equal(new Vector3Int(cellNow.col, cellNow.row), CellOf(Named("Knob").transform));
    }

    [Fact]
    public void TheSpeedometerShowsKmhWithOneDecimal_AndTheNeedleTurnsByRpm()
    {
        var car = DriveInGear1(3);

        // Speed in m/s times 3.6 gives km/h; e.g. 2.5 shows "9.0 km/h".
        Assert.Equal($"{car.speed * 3.6f:F1} km/h", Text("SpeedText"));
        // The needle turns clockwise (negative z), reaching 260 degrees at max rpm; half of max
        // rpm gives -130.
        Assert.Equal(Quaternion.Euler(0, 0, -car.rpm / car.maxRPM * 260), Named("Needle").transform.localRotation);
    }

    [Fact]
    public void TheRoadGetsSpeedAndGap_AndTheEngineSoundFollowsTheRoadSpeed()
    {
        var car = DriveInGear1(3);
        var enemy = Find<EnemyCar>();
        var road = Component<Animator>("Road");
        // Speed 2 of max 40 gives a road speed of 0.05 × 30 = 1.5.
        float roadSpeed = car.speed / car.maxSpeed * 30;

        Assert.Equal(roadSpeed, road.GetFloat("PlayerCarSpeed"), 4);
        // The gap is the enemy's distance minus the player's plus 3. The engine sound gets road
        // speed over 10, so 1.5 becomes 0.15.
        Assert.Equal(enemy.distanceTraveled - car.distanceTravelled + 3, road.GetFloat("OpponentCarDistance"), 3);
        Assert.Equal(roadSpeed / 10, Find<CarEngineSounds>().CurrentSpeed, 4);
    }

    [Fact]
    public void AnimationTesting_FeedsItsAnimatorAsTheRaceFeedsTheRoad()
    {
        DriveInGear1(3);
        var road = Component<Animator>("Road");
        var testing = Component<Animator>("AnimationTesting");

        Assert.Equal(road.GetFloat("PlayerCarSpeed"), testing.GetFloat("PlayerCarSpeed"), 4);
        Assert.Equal(road.GetFloat("OpponentCarDistance"), testing.GetFloat("OpponentCarDistance"), 3);
    }

    [Fact]
    public void TheEngineLoops_CrossfadeFromLowAtSpeed1ToHighAtSpeed4()
    {
        Scenes.Boot(1);
        var sounds = Find<CarEngineSounds>();
        var low = Component<AudioSource>("EngineLowSpeed");
        var high = Component<AudioSource>("EngineHighSpeed");

        // Each short wait lets the sound update once. At speed 1 the low loop plays alone at pitch
        // 2; at speed 4 the high loop plays alone, and the low one's pitch has risen to 3.
        sounds.CurrentSpeed = 1;
        Type("wait 0.02");
        Assert.Equal((1f, 0f, 2f, 1f), (low.volume, high.volume, low.pitch, high.pitch));
        sounds.CurrentSpeed = 4;
        Type("wait 0.02");
        Assert.Equal((0f, 1f, 3f, 1f), (low.volume, high.volume, low.pitch, high.pitch));
    }

    [Fact]
    public void SwitchingMusic_FadesTheOldTrackOutFromWhereItWasPlaying_ThenStopsItAtItsStartVolume()
    {
        Scenes.Boot(1);
        Type("wait 5");
        var loop = Component<AudioSource>("LoopTrack");
        var overlap = Component<AudioSource>("OverlapTrack");
        // The loop's position is taken before the switch, because the fade-out track must start
        // from that point.
        float playedTo = loop.time;
        Engine.Do(() => Find<MusicManager>().PlayGameMusic());

        Assert.True(overlap.isPlaying && overlap.clip.name == "MenuFadeout");
        Assert.Equal(playedTo, overlap.time);
        Assert.Equal("GameStart", Component<AudioSource>("StartTrack").clip.name);
        Type("wait 0.5");
        // Half a second into the fade the volume is near half. After 1.1 seconds the track has
        // stopped and its volume is back at 1.
        Assert.InRange(overlap.volume, 0.45f, 0.55f);
        Type("wait 0.6");
        Assert.False(overlap.isPlaying);
        Assert.Equal(1, overlap.volume);
        Type("wait 3");
        Assert.True(loop.isPlaying && loop.clip.name == "GameLoop");
    }

    [Fact]
    public void Decor_TurnsEachChildByItsX_AndShrinksWithDepthBehindZeroOnly()
    {
        Scenes.Boot(1);
        var decor = Named("Decor").transform;

        // One child on each side of zero is checked; their turns, -30 and 15 degrees, have
        // opposite signs.
        Assert.Equal(Quaternion.Euler(0, -30, 0), Named("Tree6").transform.rotation);
        Assert.Equal(Quaternion.Euler(0, 15, 0), Named("Tree-3").transform.rotation);
        Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), decor.localScale);
        // Starting at half scale, the decor returns to full scale once moved to depth zero.
        decor.localPosition = new Vector3(0, 0, 0);
        Type("wait 0.02");
        Assert.Equal(Vector3.one, decor.localScale);
    }
}
