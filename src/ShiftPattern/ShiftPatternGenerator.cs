/*
 * Builds and grows ShiftGraph shift patterns on a rectangular grid using Unity's random generator.
 * Create places a start node at a given cell or at the grid's middle. Each grow method picks a
 * random eligible cell and tries directions in random order. It walks straight through free
 * in-bounds cells, joins them with edges and labels the end with the next gear number.
 * GrowMultiple and GenerateComplete repeat this until a count or gear target is met or a growth
 * fails.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ShiftPattern
{
    /// <summary>
    /// Генератор графа ShiftPattern
    /// </summary>
    public static class ShiftPatternGenerator
    {
        /// <summary>
        /// Four orthogonal unit steps, so paths only run along rows or columns and each edge joins
        /// neighbouring cells.
        /// </summary>
        private static readonly Cell[] Directions = { new Cell(0, 1), new Cell(0, -1), new Cell(1, 0), new Cell(-1, 0) };

        // ================================================================
        // Создание
        // ================================================================

        /// <summary>
        /// Создаёт новый графический поле с стартовым узлом в центре
        /// </summary>
        public static ShiftGraph Create(int rows, int cols, Cell center)
        {
            // Gear labels are handed out from nextGear, starting at 1; each successful branch
            // takes the current value and increments it.
            ShiftGraph graph = new ShiftGraph
            {
                rows = rows,
                cols = cols,
                center = center,
                nextGear = 1
            };

            graph.AddNode(center);

            return graph;
        }

        /// <summary>
        /// Создаёт новый графический поле с стартовым узлом в центре с указанными размерами
        /// </summary>
        public static ShiftGraph Create(int rows = 11, int cols = 11)
        {
            // Integer division picks the middle cell: an 11 by 11 grid gets (5, 5), and an even
            // size such as 10 gets index 5, just past the midpoint.
            Cell center = new Cell(rows / 2, cols / 2);
            return Create(rows, cols, center);
        }

        // ================================================================
        // Генерация
        // ================================================================

        /// <summary>
        /// Генерирует одну случайную ветку от существующего узла
        /// </summary>
        public static bool GrowBranch(ShiftGraph graph, int minLength = 1, int maxLength = 3)
        {
            // Growth may start at the center or at any unlabeled occupied cell, so a labeled gear
            // end is never extended.
            List<Cell> candidates = GetGrowCandidates(graph);
            Shuffle(candidates);

            foreach (var source in candidates)
            {
                // Если кандидат - центр то: можно выйти за грань центра в любую сторону
                // Если кандидат не центр то: либо на перекрестке,
                // либо на узле без метки. Добавляется несколько ребер + метка на конце

                var dirs = ShuffledDirections();
                foreach (var dir in dirs)
                {
                    // Random.Range with ints excludes the upper bound, hence maxLength + 1: the
                    // defaults 1 and 3 give a length of 1, 2 or 3, redrawn for each direction.
                    int length = Random.Range(minLength, maxLength + 1);
                    List<Cell> path = TryBuildPath(graph, source, dir, length);
                    // A blocked direction is skipped; the first direction that fits wins, and if
                    // none fits, the next shuffled candidate is tried.
                    if (path == null || path.Count == 0)
                    {
                        continue;
                    }

                    Cell prev = source;
                    foreach (var cell in path)
                    {
                        graph.AddEdge(prev, cell);
                        prev = cell;
                    }

                    Cell end = path[path.Count - 1];
                    // Only the last cell of the path gets the gear label; the cells before it stay
                    // unlabeled junctions that can later serve as sources.
                    graph.labels[end] = graph.nextGear;
                    graph.nextGear++;
                    return true;
                }
            }

            // False means no candidate had a free straight run in any direction at the lengths
            // drawn for it, and the graph was not changed.
            return false;
        }

        /// <summary>
        /// Генерирует длинную ветку с промежуточными перекрестками
        /// </summary>
        public static bool GrowLongBranch(ShiftGraph graph, int maxSegments = 3)
        {
            List<Cell> candidates = GetGrowCandidates(graph);
            Shuffle(candidates);

            foreach (var source in candidates)
            {
                Cell current = source;
                bool built = false;
                Cell finalEnd = default;

                // A long branch is 1 to maxSegments straight segments, each starting where the
                // last ended, so it can turn at each bend.
                int segments = Random.Range(1, maxSegments + 1);

                for (int s = 0; s < segments; s++)
                {
                    var dirs = ShuffledDirections();
                    bool advanced = false;
                    foreach (var dir in dirs)
                    {
                        // The exclusive upper bound makes each segment 1 or 2 cells long.
                        int segLength = Random.Range(1, 3);
                        List<Cell> seg = TryBuildPath(graph, current, dir, segLength);
                        if (seg == null || seg.Count == 0)
                        {
                            continue;
                        }

                        Cell prev = current;
                        foreach (var cell in seg)
                        {
                            graph.AddEdge(prev, cell);
                            prev = cell;
                        }

                        finalEnd = seg[seg.Count - 1];
                        current = finalEnd;
                        advanced = true;
                        built = true;
                        break;
                    }

                    // If no direction fits from the current end, the branch stops early; segments
                    // already added are kept.
                    if (!advanced) break;
                }

                // built is true once at least one segment was added; only the final end is
                // labeled, so bend points stay unlabeled and usable as later sources.
                if (built)
                {
                    graph.labels[finalEnd] = graph.nextGear;
                    graph.nextGear++;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Генерирует несколько веток
        /// </summary>
        public static int GrowMultiple(ShiftGraph graph, int count, bool longBranches = false)
        {
            int gears = 0;
            for (int i = 0; i < count; i++)
            {
                bool success = longBranches ? GrowLongBranch(graph, 3) : GrowBranch(graph, 1, 3);
                // Stops at the first failed growth, so the result counts successes in a row and
                // can be less than count.
                if (!success) break;
                gears++;
            }

            return gears;
        }

        public static ShiftGraph GenerateComplete(int rows, int cols, int targetGears, bool mixLongBranches = true)
        {
            ShiftGraph graph = Create(rows, cols);

            const int maxAttempts = 10;
            int attempts = 0;
            // Runs until gear labels 1 to targetGears exist (nextGear passes targetGears) or
            // attempts reach ten per target gear; targetGears 18 allows at most 180 attempts.
            while (graph.nextGear <= targetGears && attempts < maxAttempts * targetGears)
            {
                attempts++;
                // When mixing is on, Random.value > 0.5 picks a long branch about half the time;
                // otherwise every step is a short branch.
                bool useLong = mixLongBranches && Random.value > 0.5f;
                bool grew;
                if (useLong)
                {
                    grew = GrowLongBranch(graph, 3);
                }
                else
                {
                    grew = GrowBranch(graph, 1, 3);
                }

                // Если ветвь не выращена - выход из цикла
                if (!grew)
                {
                    break;
                }
            }

            return graph;
        }

        // ================================================================
        // Хелперы алгоритма
        // ================================================================

        private static List<Cell> GetGrowCandidates(ShiftGraph graph)
        {
            List<Cell> candidates = new List<Cell>();
            foreach (var cell in graph.occupied)
            {
                // Candidates follow the enumeration order of occupied; both callers shuffle the
                // list right after.
                if (graph.IsCenter(cell) || !graph.HasLabel(cell))
                {
                    candidates.Add(cell);
                }
            }

            return candidates;
        }

        private static List<Cell> TryBuildPath(ShiftGraph graph, Cell source, Cell dir, int length)
        {
            List<Cell> path = new List<Cell>();

            for (int i = 1; i <= length; i++)
            {
                // Walks straight out from source: with length 3 it checks source + dir, source +
                // dir * 2 and source + dir * 3.
                Cell cell = source + dir * i;
                // Any out-of-grid or already occupied cell rejects the whole path, so a branch
                // never crosses or reuses an existing cell.
                if (!graph.IsInBounds(cell) || graph.occupied.Contains(cell))
                {
                    return null;
                }

                path.Add(cell);
            }

            // The path is empty here only when length is zero or negative.
            if (path.Count <= 0)
            {
                return null;
            }

            return path;
        }

        private static Cell[] ShuffledDirections()
        {
            // The shared static array is cloned so shuffling never reorders Directions itself.
            var copy = (Cell[])Directions.Clone();
            Shuffle(copy);

            return copy;
        }

        /// <summary>
        /// In-place Fisher–Yates shuffle: going down from the last index, each position i swaps
        /// with a random index from 0 to i, since the int Random.Range excludes i + 1.
        /// </summary>
        private static void Shuffle<T>(IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
