/*
 * Holds an undirected graph of grid cells, some carrying gear numbers, that serves as the lever's
 * shift pattern. AddEdge registers both cells through AddNode and adds each to the other's
 * neighbour set, so edges built this way are symmetric. Labels map cells to gear numbers, and
 * center is the lever's starting cell. The query methods only read these collections, and Clone
 * copies each set and dictionary so the copy can be edited apart from the source.
 */
using System;
using System.Collections.Generic;

namespace ShiftPattern
{
    [Serializable]
    public class ShiftGraph
    {
        public Cell center;
        public int rows, cols;
        public int nextGear = 1;
        public HashSet<Cell> occupied = new();
        public Dictionary<Cell, HashSet<Cell>> adjacency = new();
        public Dictionary<Cell, int> labels = new();

        public bool IsInBounds(Cell c)
        {
            return (c.row >= 0) && (c.row < rows) && (c.col >= 0) && (c.col < cols);
        }
        public void AddNode(Cell c)
        {
            // A cell already in occupied is left alone, so repeated calls never reset its
            // neighbour set.
            if (occupied.Add(c) && !adjacency.ContainsKey(c))
                adjacency[c] = new HashSet<Cell>();
        }

        public void AddEdge(Cell a, Cell b)
        {
            AddNode(a);
            AddNode(b);
            adjacency[a].Add(b);
            adjacency[b].Add(a);
        }

        public int Degree(Cell c) => adjacency.TryGetValue(c, out var s) ? s.Count : 0;
        public bool HasLabel(Cell c) => labels.ContainsKey(c);
        public bool IsCenter(Cell c) => Equals(c, center);
        public bool IsLeaf(Cell c) => Degree(c) == 1 && !IsCenter(c);

        public IEnumerable<Cell> GetGearPositions()
        {
            foreach (var c in occupied)
            {
                // The center is skipped even if it has a label.
                if (HasLabel(c) && !IsCenter(c))
                    yield return c;
            }
        }

        public List<(Cell, Cell)> GetEdges()
        {
            var list = new List<(Cell, Cell)>();
            var seen = new HashSet<(Cell, Cell)>();

            foreach (var (a, nbrs) in adjacency)
            {
                foreach (var b in nbrs)
                {
                    // Ordering each pair by hash code makes a-b and b-a the same tuple, so each
                    // undirected edge is listed once.
                    var e = a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
                    if (seen.Add(e)) list.Add(e);
                }
            }
            return list;
        }
        
        public Cell?[,] GetGrid()
{
    // The grid is indexed [row, col]; every occupied cell must lie within rows and cols.
    var grid = new Cell?[rows, cols];

    foreach (var c in occupied)
    {
        grid[c.row, c.col] = c; // store the node
    }

    return grid;
}
        
        public ShiftGraph Clone()
        {
            var clone = new ShiftGraph
            {
                center = this.center,
                rows = this.rows,
                cols = this.cols,
                nextGear = this.nextGear,
                occupied = new HashSet<Cell>(this.occupied),
                labels = new Dictionary<Cell, int>(this.labels),
                adjacency = new Dictionary<Cell, HashSet<Cell>>()
            };

            foreach (var kvp in this.adjacency)
            {
                clone.adjacency[kvp.Key] = new HashSet<Cell>(kvp.Value);
            }

            return clone;
        }
    }
}
