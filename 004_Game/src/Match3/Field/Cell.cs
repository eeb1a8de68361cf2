/*
 * One square of the match-3 field. It stores its linear ID within its Field, derives X and Y from
 * that ID, caches its four neighbours and holds the Rune currently on it, which is null when the
 * cell is empty. The rune-kind checks go through RuneIs, so an empty cell answers false to each of
 * them. Neighbour lookups need UpdateAdjacentCells to have run after the field's cells exist.
 */
using Match3.Runes;
using Match3.Common;

namespace Match3.Field
{
    public sealed class Cell
    {
        /// <summary>
        /// Indices into Adjacent, in the order UpdateAdjacentCells fills it.
        /// </summary>
        private const int ABOVE = (int)AdjacentCell.Above;
        private const int BELOW = (int)AdjacentCell.Below;
        private const int LEFT = (int)AdjacentCell.Left;
        private const int RIGHT = (int)AdjacentCell.Right;

        internal Cell(int id, Field field)
        {
            ID = id;
            Field = field;
        }

        public enum AdjacentCell
        {
            Above = 0, Below, Left, Right
        }

        // Readonly
        public Field Field { get; private set; }
        public int ID { get; private set; }
        /// <summary>
        /// Row-major layout: with Width 8, ID 19 gives X 3 and Y 2. Without a Field, X and Y both
        /// return the ID.
        /// </summary>
        public int X { get { return Field != null ? ID % Field.Width : ID; } }
        public int Y { get { return Field != null ? ID / Field.Width : ID; } }
        public Cell[] Adjacent { get; private set; }
        /// <summary>
        /// These neighbour properties return null until UpdateAdjacentCells has filled Adjacent.
        /// </summary>
        public Cell Above { get { return Adjacent != null ? Adjacent[ABOVE] : null; } }
        public Cell Below { get { return Adjacent != null ? Adjacent[BELOW] : null; } }
        public Cell Left { get { return Adjacent != null ? Adjacent[LEFT] : null; } }
        public Cell Right { get { return Adjacent != null ? Adjacent[RIGHT] : null; } }
        public Rune Rune { get; internal set; }
        public bool IsEmpty { get { return Rune == null; } }
        public bool IsMovable { get { return Rune != null && Rune.IsMovable; } }
        public bool HasColor { get { return Rune != null && Rune is RuneColored; } }
        public HeroClass Class { get { return Rune != null ? Rune.Class : HeroClass.None; } }
        /// <summary>
        /// A plain colored rune, meaning colored but neither bonus nor wild.
        /// </summary>
        public bool IsSimple { get { return HasColor && !(IsBonus || IsWild); } }
        public bool IsBonus { get { return RuneIs<RuneBonus>(); } }
        public bool IsSuper { get { return RuneIs<RuneSuper>(); } }
        public bool IsMixture { get { return RuneIs<RuneMixture>(); } }
        public bool IsWild { get { return RuneIs<RuneWild>(); } }

        internal bool RuneIs<T>() where T : Rune
        {
            return !IsEmpty && Rune is T;
        }

        internal T RuneAs<T>() where T : Rune
        {
            // Null when the cell is empty or holds a different rune type.
            return Rune != null ? Rune as T : null;
        }

        internal void Destroy()
        {
            if (!IsEmpty)
            {
                Rune.Destroy();
            }
        }

        internal Cell GetAdjacent(AdjacentCell adjacent)
        {
            // The index check covers out-of-range enum values, but Adjacent must already be
            // filled.
            return ((int)adjacent > -1 && (int)adjacent < Adjacent.Length) ? Adjacent[(int)adjacent] : null;
        }

        /// <summary>
        /// Does nothing unless the cell holds a wild rune.
        /// </summary>
        internal void SetWildClass(HeroClass @class)
        {
            if (IsWild)
            {
                RuneAs<RuneWild>().Class = @class;
            }
        }

        /// <summary>
        /// A swap needs both cells to hold movable runes and the target to be one of the four
        /// neighbours.
        /// </summary>
        internal bool IsCanMoveTo(Cell cell)
        {
            if (cell == null || !IsMovable || !cell.IsMovable)
            {
                return false;
            }
            foreach (Cell other in Adjacent)
            {
                if (other == cell)
                {
                    return true;
                }
            }
            return false;
        }

        internal void UpdateAdjacentCells()
        {
            int x = X, y = Y;
            // Above uses y + 1, so Y grows upward. Each entry is whatever Field.GetCell returns
            // for those coordinates, including coordinates off the field.
            Adjacent = new Cell[]
            {
                Field.GetCell(x, y + 1), // Above
                Field.GetCell(x, y - 1), // Below
                Field.GetCell(x - 1, y), // Left
                Field.GetCell(x + 1, y), // Right
            };
        }

        /// <summary>
        /// Equal when both cells are empty, or when the runes share runtime type and class and, for
        /// line bonuses, also the same axis. Comparing with null gives false.
        /// </summary>
        public bool RunesEquals(Cell other)
        {
            if (other == null)
            {
                return false;
            }
            if (IsEmpty != other.IsEmpty)
            {
                return false;
            }
            if (IsEmpty)
            {
                return true;
            }
            if (Rune.GetType().Equals(other.Rune.GetType()))
            {
                if (Class != other.Class)
                {
                    return false;
                }
                if (Rune is RuneBonusLine)
                {
                    return RuneAs<RuneBonusLine>().Axis.Equals(other.RuneAs<RuneBonusLine>().Axis);
                }
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            return string.Format("({0}, {1} => {2})", X, Y, Rune == null ? "null" : Rune.ToString());
        }
    }
}
