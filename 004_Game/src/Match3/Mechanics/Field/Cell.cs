using Match3.Mechanics.Common;
using Match3.Mechanics.Runes;
using UnityEngine;
using System;

namespace Match3.Mechanics.Field
{
    /// <summary>
    /// Ячейка игрового поля с приставленной к ней руной.
    /// </summary>
    public sealed class Cell
    {
        /// <summary>
        /// Смежные ячейки в том числе по горизонотали.
        /// </summary>
        public Cell[] Adjacent { get; private set; }

        /// <summary>
        /// Игровое поле.
        /// </summary>
        public Match3.Mechanics.Field.Field Field { get; private set; }

        /// <summary>
        /// Идентификатор ячейки.
        /// </summary>
        public int ID { get; private set; }

        /// <summary>
        /// Позиция колонки этой ячейки.
        /// </summary>
        public int X { get { return Field == null ? ID : ID % Field.Width; } }

        /// <summary>
        /// Позиция рядя этой ячейки.
        /// </summary>
        public int Y { get { return Field == null ? ID : ID / Field.Width; } }

        /// <summary>
        /// Ячейка сверху.
        /// </summary>
        public Cell Above { get { return Adjacent == null ? null : Adjacent[ABOVE]; } }

        /// <summary>
        /// Ячейка снизу.
        /// </summary>
        public Cell Below { get { return Adjacent == null ? null : Adjacent[BELOW]; } }

        /// <summary>
        /// Ячейка слева.
        /// </summary>
        public Cell Left { get { return Adjacent == null ? null : Adjacent[LEFT]; } }

        /// <summary>
        /// Ячейка справа.
        /// </summary>
        public Cell Right { get { return Adjacent == null ? null : Adjacent[RIGHT]; } }

        /// <summary>
        /// Позиции смежных ячеек.
        /// </summary>
        public enum AdjacentCell { Above = ABOVE, Below = BELOW, Left = LEFT, Right = RIGHT }
        /// <summary>
        /// Index order of Adjacent; UpdateAdjacentCells must build the array in this same order.
        /// </summary>
        private const int ABOVE = 0, BELOW = 1, LEFT = 2, RIGHT = 3;

        /// <summary>
        /// Руна, закрепленная за ячейкой.
        /// </summary>
        public Runes.Rune Rune { get; internal set; }

        /// <summary>
        /// Нет закрепленной руны за ячейкой.
        /// </summary>
        public bool IsEmpty { get { return Rune == null; } }

        /// <summary>
        /// Возможно ли перемещение руны с этой ячейки.
        /// </summary>
        public bool IsMovable { get { return Rune != null && Rune.IsMovable; } }

        /// <summary>
        /// Ячейка содержит руну, имеющую определенный цвет.
        /// </summary>
        public bool HasColor { get { return Rune != null && Rune is RuneColored; } }

        /// <summary>
        /// Тип руны.
        /// </summary>
        public HeroClass Class { get { return Rune == null ? HeroClass.None : Rune.Class; } }

        /// <summary>
        /// Ячейка имеет обычную окрашенную руну.
        /// </summary>
        public bool IsSimple { get { return HasColor && !IsBonus && !IsWild; } }

        /// <summary>
        /// Ячейка имеет бонусную руну.
        /// </summary>
        public bool IsBonus { get { return RuneIs<RuneBonus>(); } }

        /// <summary>
        /// Ячейка имеет супер руну.
        /// </summary>
        public bool IsSuper { get { return RuneIs<RuneSuper>(); } }

        /// <summary>
        /// Ячейка имеет руну типа микс.
        /// </summary>
        public bool IsMixture { get { return RuneIs<RuneMixture>(); } }

        /// <summary>
        /// Ячейка имеет руну игральную (акробатическую).
        /// </summary>
        public bool IsWild { get { return RuneIs<RuneWild>(); } }

        internal bool RuneIs<T>() where T : Rune { return !IsEmpty && Rune is T; }

        /// <summary>
        /// Yields null both for an empty cell and for a rune of another type.
        /// </summary>
        internal T RuneAs<T>() where T : Rune { return Rune == null ? null : Rune as T; }

        internal Cell(int id, Match3.Mechanics.Field.Field field) { ID = id; this.Field = field; }

        internal void Destroy() { if (!IsEmpty) Rune.Destroy(); }

        /// <summary>
        /// Out-of-range values give null; Adjacent must already be built or this throws.
        /// </summary>
        internal Cell GetAdjacent(Cell.AdjacentCell adjacent) { return (int)adjacent <= -1 || (int)adjacent >= Adjacent.Length ? null : Adjacent[(int)adjacent]; }

        /// <summary>
        /// Does nothing unless the cell holds a wild rune.
        /// </summary>
        internal void SetWildClass(Common.HeroClass @class) { if(IsWild) RuneAs<RuneWild>().Class = @class; }

        /// <summary>
        /// Both cells must hold movable runes and be direct neighbours; diagonals never qualify.
        /// </summary>
        internal bool IsCanMoveTo(Cell cell)
        {
            if (cell == null || !IsMovable || !cell.IsMovable)
                return false;

            foreach (var item in this.Adjacent)
                if (item == cell)
                    return true;

            return false;
        }

        internal void UpdateAdjacentCells() 
        { 
            // Above is Y + 1, so rows grow upward; cells off the field come back from
            // Field.GetCell as given.
            Adjacent = new Cell[] 
            { 
                Field.GetCell(X, Y + 1), 
                Field.GetCell(X, Y - 1), 
                Field.GetCell(X - 1, Y), 
                Field.GetCell(X + 1, Y) 
            }; 
        }

        /// <summary>
        /// Одинаковые руны.
        /// </summary>
        public bool RunesEquals(Cell other)
        {
            if (other == null)
                return false;

            if (IsEmpty != other.IsEmpty)
                return false;

            if (IsEmpty)
                return true;

            if (Rune.GetType().Equals(other.Rune.GetType()))
            {
                if (Class != other.Class)
                    return false;

                // Both runes share a type here, so the other rune's cast cannot be null.
                if (Rune is RuneBonusLine && !RuneAs<RuneBonusLine>().Axis.Equals(other.RuneAs<RuneBonusLine>().Axis))
                    return false;

                return true;
            }

            return false;
        }

        public override string ToString()
        {
            return String.Format("({0}, {1} => {2})", X, Y, Rune != null ? Rune.ToString() : "null");
        }
    }
}
