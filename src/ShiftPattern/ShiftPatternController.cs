/*
 * MonoBehaviour that holds a ShiftGraph, lets the editor grow it through context-menu commands,
 * and draws it as gizmos. Each growth command pushes a snapshot of the graph onto an undo stack
 * and then hands the graph to ShiftPatternGenerator. Reset and Generate Complete replace the graph
 * and clear that stack. Drawing maps grid cells to world positions around the object's transform,
 * drawing edges as bars and occupied cells as spheres colored by role.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ShiftPattern
{
    /// <summary>
    /// Контроллер ShiftPattern графа
    /// </summary>
    public class ShiftPatternController : MonoBehaviour
    {
        /// <summary>
        /// Grid size and targetGears are read only when Reset or Generate Complete builds a new
        /// graph; the growth commands keep working on the current graph's own rows and cols.
        /// </summary>
        [Header("Grid Settings")]
        public int gridRows = 11;
        public int gridCols = 11;

        /// <summary>
        /// Generate Complete keeps growing until this many gear labels exist, unless a growth
        /// attempt fails first.
        /// </summary>
        [Header("Generation")]
        public int targetGears = 18;

        [Header("Display")]
        public float cellSize = 1f;
        public float nodeRadius = 0.35f;
        public float junctionRadius = 0.12f;
        public float corridorWidth = 0.15f;

        [Header("Colors")]
        public Color centerColor = new Color(0.76f, 0.09f, 0.36f);
        public Color gearColor = Color.white;
        public Color junctionColor = new Color(0.3f, 0.3f, 0.3f);
        public Color corridorColor = new Color(0.5f, 0.5f, 0.5f);

        /// <summary>
        /// Not serialized, so the graph is rebuilt in Awake, or by the first command after a script
        /// reload in the editor, instead of being saved with the scene.
        /// </summary>
        [System.NonSerialized]
        public ShiftGraph graph;
        /// <summary>
        /// Holds graph snapshots taken before each growth command; Undo pops the most recent one
        /// back into graph.
        /// </summary>
        private Stack<ShiftGraph> _undoStack = new();

        void Awake()
        {
            Reset();
        }

        // ================================================================
        // Сброс и генерация
        // ================================================================
        [ContextMenu("Reset")]
        public void Reset()
        {
            graph = ShiftPatternGenerator.Create(gridRows, gridCols);
            _undoStack.Clear();
        }

        [ContextMenu("Add Branch")]
        public void AddBranch()
        {
            if (graph == null) Reset();
            // The snapshot is pushed before growth and even if growth then fails, so Undo can
            // restore an unchanged graph.
            _undoStack.Push(graph.Clone());
            ShiftPatternGenerator.GrowBranch(graph, 1, 3);
        }

        [ContextMenu("Add Long Branch")]
        public void AddLongBranch()
        {
            if (graph == null) Reset();
            _undoStack.Push(graph.Clone());
            ShiftPatternGenerator.GrowLongBranch(graph, 3);
        }

        [ContextMenu("Add 5 Branches")]
        public void Add5Branches()
        {
            if (graph == null) Reset();
            _undoStack.Push(graph.Clone());
            ShiftPatternGenerator.GrowMultiple(graph, 5, longBranches: false);
        }

        [ContextMenu("Generate Complete")]
        public void GenerateComplete()
        {
            graph = ShiftPatternGenerator.GenerateComplete(gridRows, gridCols, targetGears, true);
            // The new graph is unrelated to the earlier snapshots, so the stack is emptied.
            _undoStack.Clear();
        }

        [ContextMenu("Undo")]
        public void Undo()
        {
            if (_undoStack.Count > 0)
            {
                graph = _undoStack.Pop();
            }
        }

        // ================================================================
        // Визуализация
        // ================================================================
        public Vector3 CellToWorld(Cell cell)
        {
            // Columns grow to the right and rows downward around the transform; with 11 columns
            // and rows, cell (5, 5) gives x = (5 - 5.5) * cellSize = -0.5 * cellSize and y = (5.5
            // - 5) * cellSize = 0.5 * cellSize, and row 0 sits at the top with y = 5.5 * cellSize.
            float x = (cell.col - graph.cols / 2f) * cellSize;
            float y = (graph.rows / 2f - cell.row) * cellSize;
            return transform.position + new Vector3(x, y, 0);
        }

        private void OnDrawGizmos()
        {
            if (graph == null) return;

            // Each corridor is one step along a row or a column, drawn as a bar corridorWidth wide.
            Gizmos.color = corridorColor;
            foreach (var (a, b) in graph.GetEdges())
            {
                Vector3 from = CellToWorld(a), to = CellToWorld(b);
                // The box is |dx| + corridorWidth by |dy| + corridorWidth, so a horizontal edge
                // one cell long is cellSize + corridorWidth long and corridorWidth thick, reaching
                // half a width past both cell centers.
                Gizmos.DrawCube((from + to) * 0.5f, new Vector3(Mathf.Abs(to.x - from.x) + corridorWidth,
                    Mathf.Abs(to.y - from.y) + corridorWidth, corridorWidth));
            }

            foreach (var cell in graph.occupied)
            {
                // The center and labeled gear ends get large spheres and unlabeled path cells get
                // small junction spheres; the center color wins over the gear color.
                bool isNode = graph.IsCenter(cell) || graph.HasLabel(cell);
                Gizmos.color = graph.IsCenter(cell) ? centerColor : graph.HasLabel(cell) ? gearColor : junctionColor;
                Gizmos.DrawSphere(CellToWorld(cell), isNode ? nodeRadius : junctionRadius);
            }
        }
    }
}
