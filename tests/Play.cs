/*
 * Test helpers that drive the booted game by sending text commands and that look up scene objects
 * and their text or components. ToRace boots with a seed and works the race menu, and ShiftTo
 * reads the player shifter's graph and sends one direction command per push until the stick
 * reaches a gear's slot. Test parallelization is off for the assembly, so tests run one at a time
 * against the shared game state these static lookups read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ShiftPattern;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game as host/ builds it, the way a player types commands.</summary>
public static class Play
{
    public static T Find<T>() where T : Component => UnityEngine.Object.FindFirstObjectByType<T>();

    /// <summary>
    /// Only objects in a loaded scene match, and the first one wins; First throws if none does.
    /// </summary>
    public static GameObject Named(string name) => Engine.Objects.First(o => o.name == name && o.scene.isLoaded);

    public static string Text(string name) => Named(name).GetComponent<TMPro.TMP_Text>().text;

    public static T Component<T>(string name) where T : Component => Named(name).GetComponent<T>();

    public static void Type(params string[] commands)
    {
        foreach (var command in commands) Game.Command(command);
    }

    /// <summary>Boots, confirms the menu's race (stepping `next` first) and waits for the start.</summary>
    public static void ToRace(int seed = 1, int next = 0, bool started = true)
    {
        Scenes.Boot(seed);
        // The `next` presses come before `confirm`, so they choose which race is confirmed.
        for (int i = 0; i < next; i++) Type("next");
        Type("confirm", "wait 5.2");
        // The extra wait runs only when `started` is true, so a test can stop before the start.
        if (started) Type("wait 7.5");
    }

    /// <summary>Pushes the stick along the shortest corridor path until it stands in that gear's slot.</summary>
    public static void ShiftTo(int gear)
    {
        var shifter = Find<PlayerGearShifter>();
        var graph = shifter.CurrentGraph;
        var goal = graph.labels.First(l => l.Value == gear).Key;
        // The cap of 40 pushes keeps a stick that will not move from looping forever; the assert
        // below then fails.
        for (int pushes = 0; !shifter.CurrentCell.Equals(goal) && pushes < 40; pushes++)
        {
            // A breadth-first search runs outward from the goal and maps each cell to its
            // neighbour one step nearer the goal. It is rebuilt after every push and stops once
            // the current cell is mapped.
            var from = new Dictionary<Cell, Cell>();
            var queue = new Queue<Cell>(new[] { goal });
            while (queue.Count > 0 && !from.ContainsKey(shifter.CurrentCell))
            {
                var cell = queue.Dequeue();
                foreach (var next in graph.adjacency[cell].Where(n => !from.ContainsKey(n) && !n.Equals(goal)))
                {
                    from[next] = cell;
                    queue.Enqueue(next);
                }
            }
            // A current cell with no corridor path to the goal has no entry here, so the lookup
            // throws.
            var step = from[shifter.CurrentCell];
            int dRow = step.row - shifter.CurrentCell.row, dCol = step.col - shifter.CurrentCell.col;
            // A positive row step maps to "up". For example, stick (5,5) with step (6,5) gives
            // dRow 1 and sends "up".
            Type(dRow > 0 ? "up" : dRow < 0 ? "down" : dCol > 0 ? "right" : "left");
        }
        Assert.Equal(goal, shifter.CurrentCell);
    }
}
