/*
 * Boots the game or enters a race through the Play helpers, then checks which scenes are loaded,
 * menu text and animator flags, and which music clips play, at fixed times after typed commands.
 * The timings assert windows such as the enemy finishing between 31 and 32 seconds, so a change in
 * a preset's pace or in a transition's length moves these numbers. The later tests cover the
 * race's end: a tie, a return to the menu for a second race, and an id outside the presets.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Boot, the menu, starting a race, and the race's end.</summary>
public class GameTests
{
    [Fact]
    public void Boot_OpensTheMenuOnTheMiddlePreset_AndPlaysTheMenuIntroThenItsLoop()
    {
        Scenes.Boot(1);
        var intro = Component<AudioSource>("StartTrack");
        var loop = Component<AudioSource>("LoopTrack");

        // Boot stays loaded alongside the menu scene.
        Assert.Equal(new[] { "Boot", "MainMenuScene" }, Engine.Scenes.Where(s => s.isLoaded).Select(s => s.name));
        // The menu opens on index 1 of the three presets.
        Assert.Equal(Find<RacePresets>().configs[1].RaceName, Text("SelectRaceText"));
        Assert.True(Component<Animator>("MenuCanvas").GetBool("LeftPanel"));
        Assert.True(intro.isPlaying && intro.clip.name == "MenuStart");
        Assert.False(loop.isPlaying);
        Type("wait 4");
        Assert.False(intro.isPlaying);
        Assert.True(loop.isPlaying && loop.clip.name == "MenuLoop");
    }

    [Fact]
    public void Menu_StepsThroughThePresetsWrappingAtBothEnds_StartRaisesTheRightPanel_AndTheCameraBobs()
    {
        Scenes.Boot(1);
        var names = Find<RacePresets>().configs.Select(c => c.RaceName).ToArray();
        var camera = Named("MenuCamera").transform;
        var idle = camera.position;

        // From index 1, next gives 2, next wraps to 0, and prev wraps back to 2.
        Type("next");
        Assert.Equal(names[2], Text("SelectRaceText"));
        Type("next");
        Assert.Equal(names[0], Text("SelectRaceText"));
        Type("prev");
        Assert.Equal(names[2], Text("SelectRaceText"));
        Type("start", "wait 1");
        Assert.True(Component<Animator>("MenuCanvas").GetBool("RightPanel"));
        Assert.NotEqual(idle.y, camera.position.y);
    }

    [Fact]
    public void Confirm_ShowsThePresetsEnemyCar_BlendsTheCamera_ThenSwapsInTheRaceWithItsMusicAndStartLight()
    {
        Scenes.Boot(1);
        var camera = Named("MenuCamera").transform;
        var road = Component<Animator>("Road");
        // Next then confirm picks preset 2. Skip(1) drops EnemyCarView's own transform, which
        // GetComponentsInChildren includes, so only the preset's car is left.
        Type("next", "confirm");

        Assert.Equal(new[] { "EnemyCarSprite2" },
            Named("EnemyCarView").GetComponentsInChildren<Transform>().Skip(1).Select(t => t.gameObject.name));
        // The race scene is already listed but not yet loaded.
        Assert.Contains(Engine.Scenes, s => s.name == "RaceScene" && !s.isLoaded);
        Type("wait 2.5");
        Assert.Equal(-3, camera.position.z, 1);
        Assert.Equal(0, road.GetFloat("PlayerCarSpeed"));
        Assert.Contains(Engine.Scenes, s => s.name == "MainMenuScene");
        Type("wait 2.7");
        // About 5.2 seconds after confirm, the race has replaced the menu.
        Assert.Equal(new[] { "Boot", "RaceScene" }, Engine.Scenes.Where(s => s.isLoaded).Select(s => s.name));
        Assert.Equal("GameStart", Component<AudioSource>("StartTrack").clip.name);
        Assert.Equal("MenuFadeout", Component<AudioSource>("OverlapTrack").clip.name);
        Assert.True(road.GetBool("Start"));
    }

    [Fact]
    public void ARace_EndsWhenTheEnemyFinishesAtItsPresetsPace_ThenTheMenuIsBackForAnotherRace()
    {
        ToRace(1, next: 2);
        var car = Find<PlayerCar>();
        var enemy = Find<EnemyCar>();
        var firstStick = Component<Animator>("GearShifter");
        Assert.True(enemy.raceBegun);
        Assert.False(car.forcedClutch);

        Type("wait 31");
        // Text may be null before the race ends, so it is compared as empty.
        Assert.Equal("", Text("WinText") ?? "");
        Type("wait 1");
        Assert.Equal("You Lost :(", Text("WinText"));
        Assert.True(Component<Animator>("WinScreen").GetBool("Slide"));
        Type("wait 5.1");
        // The list is not filtered by isLoaded, so the race scene must be gone entirely, not just
        // unloaded.
        Assert.Equal(new[] { "Boot", "MainMenuScene" }, Engine.Scenes.Select(s => s.name));
        Assert.Equal("MenuStart", Component<AudioSource>("StartTrack").clip.name);
        Assert.False(Component<Animator>("Road").GetBool("Start"));

        // A second race is started, and the first race's GearShifter animator must have no
        // parameters left after the stick moves.
        Type("confirm", "wait 12.7");
        Assert.True(Find<EnemyCar>().raceBegun);
        Type("clutch", "up");
        Assert.Empty(firstStick.parameters);
    }

    [Fact]
    public void ATie_IsThePlayersWin()
    {
        ToRace(1);
        float distance = Find<GameManager>().GetCurrentRaceConfig().raceDistance;
        // Both cars are set exactly to the race distance so that only the tie rule decides.
        Find<PlayerCar>().distanceTravelled = Find<EnemyCar>().distanceTraveled = distance;
        Type("wait 0.1");
        Assert.Equal("You Won!!!!", Text("WinText"));
    }

    [Fact]
    public void AnOutOfRangeRaceId_IsRefused()
    {
        Scenes.Boot(1);
        var gameManager = Find<GameManager>();
        gameManager.StartGame(Find<RacePresets>().configs);

        // With three presets, id 3 is out of range. The returned task is only checked for a fault,
        // and no race scene may be added.
        Assert.True(gameManager.InitializeRace(3).IsFaulted);
        Assert.DoesNotContain(Engine.Scenes, s => s.name == "RaceScene");
    }
}
