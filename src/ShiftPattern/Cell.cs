using System;

namespace ShiftPattern
{
    /// <summary>
    /// A cell of the shift grid, addressed by row and column; compared by value so it can key
    /// HashSets and Dictionaries.
    /// </summary>
    [Serializable]
    public struct Cell : IEquatable<Cell>
    {
        public int row;
        public int col;

        public Cell(int row, int col)
        {
            this.row = row;
            this.col = col;
        }

        public static Cell operator +(Cell a, Cell b) => new Cell(a.row + b.row, a.col + b.col);

        public static Cell operator *(Cell a, int k) => new Cell(a.row * k, a.col * k);

        public bool Equals(Cell other) => row == other.row && col == other.col;

        public override bool Equals(object obj) => obj is Cell other && Equals(other);

        public override int GetHashCode() => unchecked(row * 397) ^ col;
    }
}
