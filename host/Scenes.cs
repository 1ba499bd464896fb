/*
 * Builds the game's three scenes in code, as builders registered with the engine. Boot resets the
 * engine, seeds Random when asked, registers the builders and starts from the Boot scene, then
 * runs five frames. Objects made while a builder runs belong to that scene. Because the scene is
 * not yet active, their Awake waits until the engine activates it, so fields set after
 * AddComponent are in place when scripts wake. Set finds fields by name through Engine.Fields and
 * throws on a name the type lacks, so a renamed field fails at boot instead of staying unset.
 */
using System;
using System.Collections.Generic;
using Installers;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;
using Zenject;

/// <summary>
/// The game's scenes, built in code as their scene files would hold them: the objects, their
/// components and their serialized fields (set by name, as Unity's loader does), with blank
/// placeholder art.
/// </summary>
public static class Scenes
{
    /// <summary>The pipe sprites' names, indexed by connection: up 1, down 2, left 4, right 8.</summary>
    public const string Pipes = "·╵╷│╴┘┐┤╶└┌├─┴┬┼";

    /// <summary>
    /// Holds one field name per entry of Pipes, at the same index. For example, entry 5 is up 1 +
    /// left 4, the ┘ sprite, stored in _pipeCornerUL.
    /// </summary>
    private static readonly string[] PipeFields =
    {
        "_pipeNone", "_pipeUp", "_pipeDown", "_pipeVertical", "_pipeLeft", "_pipeCornerUL", "_pipeCornerDL", "_pipeTLeft",
        "_pipeRight", "_pipeCornerUR", "_pipeCornerDR", "_pipeTRight", "_pipeHorizontal", "_pipeTUp", "_pipeTDown", "_pipeCross",
    };

    /// <summary>
    /// Null until BuildBoot creates it. Game.Command raises its actions as the keyboard would.
    /// </summary>
    public static InputActionAsset Input { get; private set; }

    /// <summary>
    /// Starts the game from its first scene and runs its first frames; a seed makes the run repeatable.
    /// </summary>
    public static void Boot(int? seed = null)
    {
        // Resets first, so a second Boot starts from an empty engine at frame 0. Random keeps its
        // current generator when no seed is given.
        Engine.Reset();
        if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
        Engine.RegisterScene("Boot", BuildBoot);
        Engine.RegisterScene("MainMenuScene", BuildMainMenu);
        Engine.RegisterScene("RaceScene", BuildRace);
        Engine.Boot("Boot");
        // Runs five frames of 0.02 s, so Start and the first updates have run before the first
        // status line.
        Engine.Run(0.1f);
    }

    /// <summary>
    /// Walks from the type up through its base classes and sets the first field of that name, so a
    /// field declared on the type wins over a base field with the same name.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        foreach (var f in Engine.Fields(target.GetType()))
            if (f.Name == field)
            {
                f.SetValue(target, value);
                return;
            }
        throw new ArgumentException($"{target.GetType().Name} has no field {field}");
    }

    /// <summary>
    /// Setting the parent also moves the new object into the parent's scene.
    /// </summary>
    private static GameObject Make(string name, GameObject parent = null, params Type[] components)
    {
        var o = new GameObject(name, components);
        if (parent) o.transform.parent = parent.transform;
        return o;
    }

    private static T Add<T>(GameObject o, params (string field, object value)[] fields) where T : Component
    {
        // During a build the scene is not active, so AddComponent defers Awake, and Awake later
        // sees the fields set next.
        var component = o.AddComponent<T>();
        foreach (var (field, value) in fields) Set(component, field, value);
        return component;
    }

    /// <summary>
    /// Each scene gets its own SceneContext. The main menu's has an empty installer list.
    /// </summary>
    private static void Context(params MonoInstaller[] installers) =>
        Add<SceneContext>(Make("SceneContext"), ("_monoInstallers", new List<MonoInstaller>(installers)));

    /// <summary>
    /// Each source sits on its own child object of parent.
    /// </summary>
    private static AudioSource Source(GameObject parent, string name, bool loop = false)
    {
        var source = Make(name, parent).AddComponent<AudioSource>();
        source.loop = loop;
        return source;
    }

    /// <summary>
    /// Uses 1000 samples a second, so the length in seconds is the given number. For example,
    /// Clip("MenuLoop", 8) holds 8000 samples, which is 8 s.
    /// </summary>
    private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 2, 1000, false);

    private static RaceConfig Race(string name, float distance, int gears, float enemyAcceleration, int car) => new()
    {
        RaceName = name, raceDistance = distance, numberOfGears = gears, enemyAcceleration = enemyAcceleration, EnemyCarID = car,
    };

    private static void BuildBoot()
    {
        var installer = Make("ProjectInstaller").AddComponent<ProjectInstaller>();
        Context(installer);
        var gameManager = Make("GameManager").AddComponent<GameManager>();
        var racePresets = Add<RacePresets>(Make("RacePresets"), ("configs", new[]
        {
            Race("Harbour Sprint", 300, 4, 0.6f, 0),
            Race("Desert Run", 400, 5, 0.9f, 1),
            Race("Mountain Pass", 500, 6, 5f, 2),
        }));

        var music = Make("Music");
        var musicManager = Add<MusicManager>(music,
            ("StartTrack", Source(music, "StartTrack")), ("LoopTrack", Source(music, "LoopTrack", true)),
            ("OverlapTrack", Source(music, "OverlapTrack")),
            ("MenuStart", Clip("MenuStart", 4)), ("MenuLoop", Clip("MenuLoop", 8)), ("MenuFadeout", Clip("MenuFadeout", 8)),
            ("GameStart", Clip("GameStart", 4)), ("GameLoop", Clip("GameLoop", 8)));

        var road = Make("Road");
        var player = Make("PlayerCarView", road);
        Make("PlayerCarSprite", player);
        var enemy = Make("EnemyCarView", road);
        for (int i = 0; i < 3; i++) Make($"EnemyCarSprite{i}", enemy);
        var engine = Make("EngineSounds", road);
        var sounds = Add<CarEngineSounds>(engine,
            ("EngineLowSpeed", Source(engine, "EngineLowSpeed", true)), ("EngineHighSpeed", Source(engine, "EngineHighSpeed", true)));
        // Both engine sources get a 2 s clip. The music sources keep none.
        foreach (var source in engine.GetComponentsInChildren<AudioSource>()) source.clip = Clip("Engine", 2);
        Add<RoadVisualsView>(road, ("playerCar", player.transform), ("EnemyCar", enemy.transform),
            ("RoadVisualsAnimotor", road.AddComponent<Animator>()), ("carEngineSounds", sounds));

        var decor = Make("Decor");
        // Decor sits 51 units back on z, and its trees are placed at x −3, 0 and 6 within it.
        decor.transform.localPosition = new Vector3(0, 0, -51);
        foreach (var x in new[] { -3f, 0f, 6f }) Make($"Tree{x}", decor).transform.localPosition = new Vector3(x, 0);
        decor.AddComponent<DecorAutomation>();

        // The asset has one Player map with Move, Accelerate and Clutch and no bindings.
        // Game.Command raises the actions directly.
        Input = ScriptableObject.CreateInstance<InputActionAsset>();
        var map = Input.AddActionMap("Player");
        foreach (var action in new[] { "Move", "Accelerate", "Clutch" }) map.AddAction(action);
        // The installer's references are set once the objects they point to exist. Awake still has
        // not run, because the scene is not active yet.
        Set(installer, "gameManager", gameManager);
        Set(installer, "racePresets", racePresets);
        Set(installer, "musicManager", musicManager);
        Set(installer, "_inputActionAsset", Input);
    }

    private static void BuildMainMenu()
    {
        Context();
        var camera = Make("MenuCamera").AddComponent<Camera>();
        camera.transform.localPosition = new Vector3(0, 1, -10);
        var canvas = Make("MenuCanvas");
        // The label is a child of the canvas named SelectRaceText, which is the name Status looks
        // for.
        Add<MainMenu>(canvas, ("_camera", camera), ("_cameraTarget", new Vector3(0, 2, -3)), ("_rotationTarget", new Vector3(15, 0, 0)),
            ("_animator", canvas.AddComponent<Animator>()),
            ("selectRaceText", Make("SelectRaceText", canvas).AddComponent<TextMeshProUGUI>()));
    }

    private static void BuildRace()
    {
        var installer = Make("RaceSceneInstaller").AddComponent<RaceSceneInstaller>();
        Context(installer);
        var shifter = Make("GearShifter");
        Set(installer, "playerCar", Make("PlayerCar").AddComponent<PlayerCar>());
        Set(installer, "playerGearShifter", Add<PlayerGearShifter>(shifter, ("shifterAnimator", shifter.AddComponent<Animator>())));
        Set(installer, "enemyCar", Make("EnemyCar").AddComponent<EnemyCar>());
        Set(installer, "raceManager", Make("RaceManager").AddComponent<RaceManager>());

        var display = Make("ShifterDisplay");
        var tilemap = Make("Tilemap", display).AddComponent<Tilemap>();
        // Number is the template given to SpriteGearShifter. While inactive it gets no Awake or
        // updates, and Draw leaves it out.
        var number = Make("Number", tilemap.gameObject);
        number.AddComponent<TextMeshPro>();
        number.SetActive(false);
        var sprites = Add<SpriteGearShifter>(display, ("shifterTilemap", tilemap), ("NumberTemplate", number),
            ("shifterSprite", Make("Knob", display)));
        // Each pipe field gets a sprite named by its character, which is what Draw prints for a
        // tile.
        for (int i = 0; i < Pipes.Length; i++) Set(sprites, PipeFields[i], new Sprite { name = Pipes[i].ToString() });

        var tachometer = Make("Tachometer");
        // Passing RectTransform to the constructor gives the needle a RectTransform in place of a
        // plain Transform.
        Add<TachometerView>(tachometer, ("needleTransform", Make("Needle", tachometer, typeof(RectTransform)).transform));
        Make("SpeedText").AddComponent<PlayerVelocityView>();
        var winScreen = Make("WinScreen");
        winScreen.AddComponent<Animator>();
        // Status reads this label by name while both it and WinScreen are active.
        Make("WinText", winScreen).AddComponent<TextMeshProUGUI>();
        winScreen.AddComponent<WinScreenView>();
        var testing = Make("AnimationTesting");
        Add<AnimationTesting>(testing, ("animator", testing.AddComponent<Animator>()));
    }
}
