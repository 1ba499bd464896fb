/*
 * Tests for the shift pattern generator's static functions and for the editor controller driven
 * through "pattern" commands. They check that a generated graph joins every gear slot to the
 * centre, that growth reports failure on a grid with no room, that editing commands and undo
 * change the graph as named, and that the gizmo drawing matches the graph.
 */
using System.Collections.Generic;
using System.Linq;
using ShiftPattern;
using UnityEngine;
using Xunit;

public class ShiftPatternTests
{
    [Fact]
    public void GenerateComplete_GivesEveryGearADeadEndJoinedToTheCentre()
    {
        // Seeding Unity's random state makes the generated graph the same on every run.
        Random.InitState(7);
        var graph = ShiftPatternGenerator.GenerateComplete(10, 10, 6, true);

        Assert.Equal(new Cell(5, 5), graph.center);
        Assert.Equal(Enumerable.Range(1, 6), graph.labels.Values.OrderBy(g => g));
        Assert.All(graph.labels.Keys, slot => Assert.True(graph.IsLeaf(slot)));
        Assert.All(graph.occupied, cell => Assert.True(graph.IsInBounds(cell)));
        // A breadth-first walk from the centre over the adjacency. An equal set shows every
        // occupied cell joins the centre and no edge leads outside the occupied cells.
        var reached = new HashSet<Cell> { graph.center };
        var queue = new Queue<Cell>(reached);
        while (queue.Count > 0)
            foreach (var next in graph.adjacency[queue.Dequeue()].Where(reached.Add))
                queue.Enqueue(next);
        Assert.True(reached.SetEquals(graph.occupied));
    }

    [Fact]
    public void Growing_StopsAndReportsFalse_WhenNoBranchFits()
    {
        // A 1 by 1 grid has room for the centre only, so every growth call below must fail.
        // GrowMultiple must report 0 grown and GenerateComplete must label no gear.
        var graph = ShiftPatternGenerator.Create(1, 1);

        Assert.False(ShiftPatternGenerator.GrowBranch(graph));
        Assert.False(ShiftPatternGenerator.GrowLongBranch(graph));
        Assert.Equal(0, ShiftPatternGenerator.GrowMultiple(graph, 5));
        Assert.Empty(ShiftPatternGenerator.GenerateComplete(1, 1, 4).labels);
    }

    /// <summary>
    /// Boots with seed 3, then resets so the editor's graph holds the centre cell alone.
    /// </summary>
    private static ShiftPatternController Editor()
    {
        Scenes.Boot(3);
        Game.Command("pattern Reset");
        return Play.Find<ShiftPatternController>();
    }

    [Fact]
    public void EditorCommands_ChangeTheGraphAsNamed_AndUndoGivesItBack()
    {
        var editor = Editor();
        Assert.Single(editor.graph.occupied);

        Game.Command("pattern Add Branch");
        Assert.Equal(new[] { 1 }, editor.graph.labels.Values);
        var oneBranch = editor.graph.Clone();
        Game.Command("pattern Add 5 Branches");
        Assert.Equal(Enumerable.Range(1, 6), editor.graph.labels.Values.OrderBy(g => g));
        // A single undo takes back all five branches at once, giving the one-branch graph again.
        Game.Command("pattern Undo");
        Assert.True(editor.graph.occupied.SetEquals(oneBranch.occupied));
        Assert.Equal(oneBranch.labels, editor.graph.labels);
        Game.Command("pattern Undo");
        Game.Command("pattern Undo");
        // After the two further undos, only the centre cell is left.
        Assert.Single(editor.graph.occupied);

        Game.Command("pattern Add Long Branch");
        Assert.Equal(new[] { 1 }, editor.graph.labels.Values);
        Game.Command("pattern Generate Complete");
        Assert.Equal(Enumerable.Range(1, editor.targetGears), editor.graph.labels.Values.OrderBy(g => g));
        Game.Command("pattern Reset");
        Assert.Single(editor.graph.occupied);
        // The command must build a new graph when none is present.
        editor.graph = null; // as a script reload leaves it in the editor
        Game.Command("pattern Add Branch");
        Assert.Equal(new[] { 1 }, editor.graph.labels.Values);
    }

    [Fact]
    public void Drawing_HasOneCentreAGearSlotPerLabelAndACorridorPerEdge_InTheConfiguredColours()
    {
        var editor = Editor();
        Game.Command("pattern Add 5 Branches");
        var drawn = Gizmos.Drawn;

        Assert.Single(drawn, d => d.shape == "sphere" && d.color == editor.centerColor && d.center == editor.CellToWorld(editor.graph.center));
        Assert.Equal(editor.graph.labels.Count, drawn.Count(d => d.shape == "sphere" && d.color == editor.gearColor && d.size.x == editor.nodeRadius));
        // Five branches give six labelled gears, so the centre and the five new slots are removed
        // from the count and only junctions remain.
        Assert.Equal(editor.graph.occupied.Count - 6, drawn.Count(d => d.color == editor.junctionColor && d.size.x == editor.junctionRadius));
        // Each edge must be drawn as exactly one cube in the corridor colour.
        Assert.Equal(editor.graph.GetEdges().Count, drawn.Count(d => d.shape == "cube" && d.color == editor.corridorColor));
    }
}
