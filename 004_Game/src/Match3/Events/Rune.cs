/*
 * Immutable event payload naming what happened to a rune, the cell where it happened and an
 * optional second cell.
 */
using Match3.Field;

namespace Match3.Events
{
    public sealed class Rune
    {
        internal Rune(Type type, Cell cell, Cell secondCell = null)
        {
            ActionType = type;
            Cell = cell;
            SecondCell = secondCell;
        }

        public enum Type
        {
            /// <summary>
            /// Numbering starts at 1, so a default Type of 0 matches no member.
            /// </summary>
            CreateInstance = 1,
            DestroyInstance,
            Emergence,
            Select,
            UnSelect,
            Move,
            Destroy,
            Combination,
            Conversion,
            Fall,
            AdjacentDestroy,
        }

        public Type ActionType { get; private set; }

        public Cell Cell { get; private set; }

        public Cell SecondCell { get; private set; }
    }
}
