/*
 * Runs the game headless from the console. Main boots the scenes through Scenes.Boot and prints
 * the status line, then hands each typed line to Game.Command until input ends or the line is
 * quit. Command turns the first word into an input action, a main-menu button, a stretch of
 * frames, a listing of the scene tree or a shift-pattern drawing, and always ends with Status.
 * Input, menu and pattern-item calls go through Engine.Do, so their exceptions are logged and
 * their awaits resume on the engine's frame queue. Only the wait command advances time. Look, Draw
 * and Pattern turn objects, tilemaps and recorded gizmos into text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using ShiftPattern;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// The start: boots the game, then reads one command a line and prints what the screen shows.
/// An optional argument seeds Random.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        // A first argument that is not an integer makes int.Parse throw before anything boots.
        // Without an argument, Random is left unseeded.
        Scenes.Boot(args.Length > 0 ? int.Parse(args[0]) : null);
        Console.WriteLine(Game.Status());
        string line;
        // Ends at end of input or on quit, with spaces around it ignored. Quit itself prints
        // nothing more.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.WriteLine(Game.Command(line));
    }
}

public static class Game
{
    private const string Commands =
        "commands: up, down, left, right, gas, gas off, clutch, clutch off, prev, next, start, confirm, wait S, look, pattern NAME, quit";

    private static ShiftPatternController _editor;

    /// <summary>Runs one typed command and returns what it prints, the status line last.</summary>
    public static string Command(string line)
    {
        // Splits into at most two words, so everything after the first space stays one argument:
        // pattern can take a name with spaces, and gas off splits into gas and off. A blank line
        // gives no words, so FirstOrDefault is null and the commands list is printed.
        var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var input = Scenes.Input;
        // Null while no MainMenu is active in an activated scene. The button lambdas below read it
        // only after the check in the menu case.
        var menu = UnityEngine.Object.FindFirstObjectByType<MainMenu>();
        var menuButtons = new Dictionary<string, Action>
        {
            ["prev"] = () => menu.DecrementSelectedRace(), ["next"] = () => menu.IncrementSelectedRace(),
            ["start"] = () => menu.StartGameButton(), ["confirm"] = () => menu.ConfirmButtonPressed(),
        };
        var moves = new Dictionary<string, Vector2>
        {
            ["up"] = Vector2.up, ["down"] = Vector2.down, ["left"] = Vector2.left, ["right"] = Vector2.right,
        };
        string printed = "";
        switch (words.FirstOrDefault())
        {
            // Engine.Run rounds seconds to whole 0.02 s frames. For example, wait 1 runs 50
            // frames, while wait 0.01 is half a frame, which rounds to even and runs none. A value
            // that float.TryParse rejects falls through to the commands list.
            case "wait" when words.Length == 2 && float.TryParse(words[1], out var seconds):
                Engine.Run(seconds);
                break;
            case "look":
                printed = Look();
                break;
            case "pattern" when words.Length == 2:
                printed = Pattern(words[1]);
                break;
            // The null test covers a blank line. Press and release run in one Do call, so
            // listeners get performed with the unit vector and then canceled straight after,
            // before any frame runs.
            case var name when name != null && moves.ContainsKey(name) && words.Length == 1:
                Engine.Do(() =>
                {
                    input.FindAction("Move").Perform(moves[name]);
                    input.FindAction("Move").Cancel();
                });
                break;
            // The when clause guards both forms, so gas on or clutch up falls to the commands
            // list. Unlike a move, gas or clutch is performed with 1 and no cancel follows until
            // the matching off command, so whatever listeners keep from that value lasts through
            // later waits.
            case "gas" or "clutch" when words.Length == 1 || words[1] == "off":
                var action = input.FindAction(words[0] == "gas" ? "Accelerate" : "Clutch");
                Engine.Do(() =>
                {
                    if (words.Length == 1) action.Perform(1f);
                    else action.Cancel();
                });
                break;
            case var name when name != null && menuButtons.ContainsKey(name) && words.Length == 1:
                // !menu uses Object's null-or-destroyed test, so this is true whenever no main
                // menu is active.
                if (!menu) printed = "the menu is not showing\n";
                else Engine.Do(menuButtons[name]);
                break;
            default:
                printed = Commands + "\n";
                break;
        }
        return printed + Status();
    }

    /// <summary>The time, the scenes loaded, and what the screen shows.</summary>
    public static string Status()
    {
        // Time.time counts frames of 0.02 s. A scene whose activation is still pending shows as
        // loading, because isLoaded becomes true only once the engine activates it.
        var status = $"t={Time.time:F2}s [{string.Join(", ", Engine.Scenes.Select(s => s.isLoaded ? s.name : s.name + " (loading)"))}]";
        // Shown is null when no active SelectRaceText exists, which keeps the menu part off the
        // line during a race.
        var menu = Shown("SelectRaceText");
        if (menu != null) status += $" menu: {menu}";
        var car = UnityEngine.Object.FindFirstObjectByType<PlayerCar>();
        // The race part appears only while a PlayerCar is active in an activated scene.
        if (car)
        {
            var enemy = UnityEngine.Object.FindFirstObjectByType<EnemyCar>();
            var shifter = UnityEngine.Object.FindFirstObjectByType<PlayerGearShifter>();
            status += $" speed: {Shown("SpeedText")}, {car.rpm:F0} rpm, gear {shifter.GetCurrentGear()}, " +
                      $"you {car.distanceTravelled:F1} m, enemy {enemy.distanceTraveled:F1} m";
            var win = Shown("WinText");
            if (!string.IsNullOrEmpty(win)) status += $" | {win}";
        }
        return status;
    }

    /// <summary>
    /// Finds the first object of that name that is active in the hierarchy, in any scene, including
    /// ones still loading. Returns null when there is no such object or it has no TMP_Text.
    /// </summary>
    private static string Shown(string name) =>
        Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy)?.GetComponent<TMP_Text>()?.text;

    /// <summary>Every active object with what it shows, scene by scene.</summary>
    public static string Look()
    {
        var text = new StringBuilder();
        foreach (var scene in Engine.Scenes)
        {
            text.AppendLine($"[{scene.name}]");
            // Roots are the scene's objects without a parent. Describe indents each level by two
            // spaces, starting at depth 1.
            foreach (var root in scene.GetRootGameObjects()) Describe(root, 1, text);
        }
        return text.ToString();
    }

    private static void Describe(GameObject o, int depth, StringBuilder text)
    {
        // An inactive object hides its whole subtree, children included.
        if (!o.activeInHierarchy) return;
        var shows = new List<string>();
        var t = o.transform;
        if (t.localPosition != Vector3.zero) shows.Add($"at {V(t.localPosition)}");
        var r = t.localRotation;
        if (r != Quaternion.identity)
        {
            // Converts a unit quaternion to angle and axis: w is the cosine of half the angle. For
            // a 15° turn about x, w = cos 7.5°, half is 7.5° in radians, half × 360 / π prints
            // 15.0, and (x, y, z) divided by sin 7.5° gives the axis (1, 0, 0).
            var half = Math.Acos(Math.Clamp(r.w, -1, 1));
            shows.Add($"turned {half * 360 / Math.PI:F1}° about {V(new Vector3(r.x, r.y, r.z) * (float)(1 / Math.Sin(half)))}");
        }
        if (t.localScale != Vector3.one) shows.Add($"scale {V(t.localScale)}");
        foreach (var c in o.GetComponents<Component>())
            switch (c)
            {
                case TMP_Text label: shows.Add($"text \"{label.text}\""); break;
                case Animator a:
                    // Parameters print as last set: floats to two places, bools and triggers as
                    // True or False.
                    shows.Add($"animator {{{string.Join(", ", a.parameters.Select(p => $"{p.Key}={(p.Value is float f ? f.ToString("F2") : p.Value)}"))}}}");
                    break;
                case AudioSource s:
                    shows.Add($"audio {s.clip?.name ?? "-"} vol {s.volume:F2} pitch {s.pitch:F2} {(s.isPlaying ? "playing" : "stopped")} at {s.time:F2}s");
                    break;
            }
        text.AppendLine($"{new string(' ', 2 * depth)}{o.name}{(shows.Count > 0 ? ": " + string.Join("; ", shows) : "")}");
        // A tilemap's grid prints under its object's line, one level deeper, ahead of its
        // children.
        if (o.GetComponent<Tilemap>() is { } tilemap) Draw(tilemap, depth + 1, text);
        foreach (Transform child in t) Describe(child.gameObject, depth + 1, text);
    }

    private static string V(Vector3 v) => $"({v.x:F2}, {v.y:F2}, {v.z:F2})";

    /// <summary>
    /// The tilemap as a grid, rows growing upward, three characters a cell: the tile's sprite name,
    /// then the gear number and the knob (●) where they stand.
    /// </summary>
    private static void Draw(Tilemap tilemap, int depth, StringBuilder text)
    {
        // Only cells that hold a tile are listed, and the bounds below come from them, so a map
        // with no tiles prints nothing.
        var cells = tilemap.cells.ToList();
        if (cells.Count == 0) return;
        // Takes the world offset from the tilemap, floored to whole units, to match one-unit cells
        // with cell (0, 0) at the tilemap's position. An object at (2.5, −0.5) relative to it lies
        // in cell (2, −1).
        Vector3Int CellOf(Transform t) => new((int)Math.Floor(t.position.x - tilemap.transform.position.x),
            (int)Math.Floor(t.position.y - tilemap.transform.position.y));
        // GetComponentsInChildren skips inactive objects, so a hidden template number is left out
        // and only numbers on show are placed.
        var numbers = tilemap.GetComponentsInChildren<TextMeshPro>().ToDictionary(n => CellOf(n.transform), n => n.text);
        var knob = Engine.Objects.FirstOrDefault(o => o.name == "Knob" && o.scene == tilemap.gameObject.scene);
        // Prints the top row first, so rows grow upward on screen as y does.
        for (int y = cells.Max(c => c.y); y >= cells.Min(c => c.y); y--)
        {
            var row = new StringBuilder(new string(' ', 2 * depth));
            for (int x = cells.Min(c => c.x); x <= cells.Max(c => c.x); x++)
            {
                var cell = new Vector3Int(x, y);
                var pipe = (tilemap.GetTile(cell) as Tile)?.sprite?.name ?? " ";
                // An index of 8 or more means the right bit is set, so the two characters after
                // the pipe are filled with ─ to join the next cell. For example, ├ (up, down and
                // right = 11) joins, but ┤ (7) does not.
                var fill = pipe != " " && Scenes.Pipes.IndexOf(pipe) >= 8 ? "─" : " ";
                // Each cell is three characters: the pipe, then a gear number or the fill, then
                // the knob or the fill.
                row.Append(pipe).Append(numbers.GetValueOrDefault(cell, fill))
                    .Append(knob && CellOf(knob.transform) == cell ? "●" : fill);
            }
            text.AppendLine(row.ToString().TrimEnd());
        }
    }

    /// <summary>
    /// The editor's part: runs the shift-pattern tool's context-menu item, then prints its drawing,
    /// two characters a cell: @ the centre, o a gear slot, + any other cell, corridors between.
    /// </summary>
    private static string Pattern(string item)
    {
        var type = typeof(ShiftPatternController);
        // Context-menu items are keyed with spaces removed and lower-cased, so an item written Foo
        // Bar is found by foo bar or FOOBAR.
        var items = type.GetMethods().Where(m => m.IsDefined(typeof(ContextMenu)))
            .ToDictionary(m => m.GetCustomAttribute<ContextMenu>().menuItem.Replace(" ", "").ToLowerInvariant());
        if (!items.TryGetValue(item.Replace(" ", "").ToLowerInvariant(), out var method))
            return $"pattern items: {string.Join(", ", items.Values.Select(m => m.GetCustomAttribute<ContextMenu>().menuItem))}\n";
        // One controller is made on first use and kept, so later items work on whatever state
        // earlier ones left.
        if (!_editor) _editor = new GameObject("ShiftPatternController").AddComponent<ShiftPatternController>();
        Engine.Do(() => method.Invoke(_editor, null));

        // Drawn is static and keeps growing, so it is emptied before each drawing.
        Gizmos.Drawn.Clear();
        // OnDrawGizmos is non-public, so it is reached by reflection and called directly, outside
        // Engine.Do. Every shape it draws lands in Gizmos.Drawn.
        type.GetMethod("OnDrawGizmos", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_editor, null);
        var graph = _editor.graph;
        // The grid is (2·rows − 1) × (2·cols − 1) characters, so cells and the corridors between
        // them each get a character.
        var grid = Enumerable.Range(0, 2 * graph.rows - 1).Select(_ => Enumerable.Repeat(' ', 2 * graph.cols - 1).ToArray()).ToArray();
        foreach (var (shape, color, center, size) in Gizmos.Drawn)
        {
            var local = center - _editor.transform.position;
            // Positions are counted in half cell sizes from the grid's left edge. With 3 columns
            // and cellSize 1, local x −1.5 gives 2·(−1.5 + 1.5) = 0, and each half cell further
            // right moves one character.
            int x = (int)Math.Round(2 * (local.x / _editor.cellSize + graph.cols / 2f));
            // The row index grows as local y falls, so the top of the pattern prints first.
            int y = (int)Math.Round(2 * (graph.rows / 2f - local.y / _editor.cellSize));
            // Cubes are corridors, drawn as ─ when wider than tall and │ otherwise. Spheres go by
            // colour, compared by value against the controller's centre and gear colours.
            grid[y][x] = shape == "cube" ? (size.x > size.y ? '─' : '│')
                : color == _editor.centerColor ? '@' : color == _editor.gearColor ? 'o' : '+';
        }
        return string.Join("\n", grid.Select(r => new string(r).TrimEnd())) +
               $"\n{graph.labels.Count} gear slots, {graph.GetEdges().Count} corridors\n";
    }
}
