/*
 * Classifies a set of matched cells into a combination type from their bounding box and picks the
 * cells where bonus runes will appear. The constructor computes axis, type, class and centers
 * together, and SetHandmadeCenter can then move the center to a cell the player chose. Mark flags
 * the runes and announces the combination through the field's events, and Destroy removes the
 * runes. SpawnRunes places one bonus rune per center for the line, bomb and super types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Match3.Common;
using Match3.Runes;

namespace Match3.Mechanics
{
    using Field;

    public sealed class Combination
    {
        public Combination(Cell center, Cell[] cells, GameRandom random)
        {
            // Null or empty cells leave the combination Invalid with Cells null, so Length is 0
            // and the other members keep their defaults.
            if (cells == null || cells.Length < 1)
            {
                Type = CombinationType.Invalid;

                return;
            }

            if (center == null)
            {
                center = cells[random.Range(0,cells.Length)];
            }

            Center = center;
            Cells = cells;

            // Class starts as All and is ANDed with each cell's class in DetermineAxisAndType, so
            // it ends up holding only the bits shared by every cell.
            Class = HeroClass.All;
            Handmade = false;

            DetermineAxisAndType(Random = random);
        }
        public CombinationType Type { get; private set; }
        public Axis Axis { get; private set; }
        public HeroClass Class { get; private set; }
        public Cell Center { get; private set; }
        public Cell[] Centers { get; private set; }
        public Cell[] Cells { get; private set; }
        public int Length
        {
            get
            {
                return Cells != null ? Cells.Length : 0;
            }
        }
        public bool Handmade { get; private set; }
        private GameRandom Random { get; set; }

        /// <summary>
        /// Uses the first of the two cells that belongs to the combination, and returns without
        /// changes when neither does.
        /// </summary>
        public void SetHandmadeCenter(Cell centerA, Cell centerB)
        {
            Cell center;

            if (centerA != null && Contains(centerA))
            {
                center = centerA;
            }
            else if (centerB != null && Contains(centerB))
            {
                center = centerB;
            }
            else return;

            if (center.IsWild)
            {
                center.RuneAs<RuneWild>().Class = Class;
            }

            Handmade = true;

            // A combination spanning both axes keeps the intersection chosen by
            // DetermineBombCenter as its center. Only straight lines follow the player's cell, and
            // a super line recomputes its spaced centers around it.
            if (Axis != Axis.Both)
            {
                Center = center;

                if (Type == CombinationType.Super)
                {
                    DetermineSuperCenters(Axis, Random);
                }
                else if (Centers == null || Centers.Length < 1)
                {
                    Centers = new Cell[] { Center };
                }
                else
                {
                    Centers[0] = Center;
                }
            }
        }
        public bool Contains(Cell cell)
        {
            if (cell == null) return false;

            return Array.IndexOf(Cells, cell) > -1;
        }

        internal void Mark()
        {
            for (int i = 0; i < Cells.Length; i++)
            {
                Cell cell = Cells[i];

                if (!cell.IsEmpty) cell.Rune.IsMarked = true;
            }

            if (Center != null)
            {
                // Sorts the cells nearest first by Manhattan distance from the center before the
                // event is sent. For a horizontal five-cell line centered at x=2, the order starts
                // with x=2, then x=1 and x=3 in either order.
                Array.Sort(Cells, (a, b) => { return (Math.Abs(a.X - Center.X) + Math.Abs(a.Y - Center.Y)).CompareTo(Math.Abs(b.X - Center.X) + Math.Abs(b.Y - Center.Y)); });

                Center.Field.Events.Send(this);
            }
        }
        internal void Destroy()
        {
            for (int i = 0; i < Cells.Length; i++)
            {
                Cell cell = Cells[i];

                if (!cell.IsEmpty) cell.Rune.Destroy();
            }
        }

        internal List<Rune> SpawnRunes()
        {
            if (Centers == null) return new List<Rune>();

            List<Rune> result = new List<Rune>();

            for(int i = 0; i < Centers.Length; i++)
            {
                Cell center = Centers[i];
                Rune centerRune = null;

                switch (Type)
                {
                    case CombinationType.BonusLine:
                        // The line rune runs across the match, so a horizontal match yields a
                        // vertical line rune and a vertical match yields a horizontal one.
                        Axis runeAxis = Axis == Axis.Horizontal ? Axis.Vertical : Axis.Horizontal;

                        center.Field.SpawnRune(centerRune = new RuneBonusLine(runeAxis, Class, center.Field), center, true);

                        break;
                    case CombinationType.BonusBomb:
                        center.Field.SpawnRune(centerRune = new RuneBonusBomb(1, Class, center.Field), center, true);

                        break;
                    case CombinationType.Super:

                        center.Field.SpawnRune(centerRune = new RuneSuperCleanUp(center.Field), center, true);

                        ((centerRune) as RuneSuper).ActivateWith(new RuneColored(Class, center.Field), false, true);

                        break;
                    // Line3 and Invalid spawn nothing, so their result list stays empty.
                    default:
                        break;
                }

                if(centerRune != null) result.Add(centerRune);
            }

            return result;
        }

        private void DetermineAxisAndType(GameRandom random)
        {
            // The bounding box starts as the single point of the center and grows to cover each
            // cell.
            int xMin = Center.X;
            int yMin = Center.Y;
            int xMax = xMin;
            int yMax = yMin;

            for (int i = 0, cnt = Cells.Length; i < cnt; i++)
            {
                Cell cell = Cells[i];
                int cellX = cell.X;
                int cellY = cell.Y;

                if (cellX < xMin)
                {
                    xMin = cellX;
                }
                else if (cellX > xMax)
                {
                    xMax = cellX;
                }
                if (cellY < yMin)
                {
                    yMin = cellY;
                }
                else if (cellY > yMax)
                {
                    yMax = cellY;
                }

                Class &= cell.Class;
            }

            Axis = 0;

            if (xMin < xMax) Axis |= Axis.Horizontal;
            if (yMin < yMax) Axis |= Axis.Vertical;

            int countX = xMax - xMin + 1;
            int countY = yMax - yMin + 1;

            // For an L, T or cross shape, the center moves to the cell where a row and a column
            // meet before the type is chosen.
            if (Axis == Axis.Both)
            {
                DetermineBombCenter();
            }

            // Checks run in priority order. Five or more along either axis makes Super even if the
            // shape also bends; otherwise a two-axis shape is BonusBomb, four in a line is
            // BonusLine, and anything else is Line3. Example: cells (0,0) to (3,0) give countX 4,
            // countY 1 and Axis Horizontal, so the result is BonusLine.
            if (countX > 4)
            {
                Type = CombinationType.Super;

                DetermineSuperCenters(Axis.Horizontal, random);
            }
            else if (countY > 4)
            {
                Type = CombinationType.Super;

                DetermineSuperCenters(Axis.Vertical, random);
            }
            else if (Axis == Axis.Both)
            {
                Type = CombinationType.BonusBomb;
                Centers = new Cell[] { Center };
            }
            else if (countX > 3 || countY > 3)
            {
                Type = CombinationType.BonusLine;
                Centers = new Cell[] { Center };
            }
            else
            {
                Type = CombinationType.Line3;
                Centers = new Cell[] { Center };
            }
        }
        /// <summary>
        /// Takes the cells on the center's row, or its column for Vertical, sorted by position.
        /// Five or fewer cells, or a center not on that line, give one center. A line of count
        /// cells gives count - 4 centers: first the center, then steps of two cells outward on the
        /// side that has moved less, chosen at random on ties and switching side at the line's
        /// ends. Example: seven cells with the center at index 3 give centers at 3, then 1 or 5 at
        /// random, then the other.
        /// </summary>
        private void DetermineSuperCenters(Axis axis, GameRandom random)
        {
            List<Cell> xCells;

            switch (axis)
            {
                case Axis.Vertical:

                    xCells = Cells.Where(cell => cell.X == Center.X).ToList();

                    xCells.Sort((a, b) => a.Y.CompareTo(b.Y));

                    break;
                default:

                    xCells = Cells.Where(cell => cell.Y == Center.Y).ToList();

                    xCells.Sort((a, b) => a.X.CompareTo(b.X));

                    break;
            }

            int count = xCells.Count;

            if (count > 5)
            {
                int index = xCells.IndexOf(Center);

                if (index < 0)
                {
                    Centers = new Cell[] { Center };

                    return;
                }

                int wayOffset = count - 4;

                int pre = index;
                int post = index;

                Centers = new Cell[wayOffset];

                Centers[0] = Center;

                for (int k = 1; k < wayOffset; k++)
                {
                    bool preCls;

                    if (index - pre == post - index)
                    {
                        preCls = random.Range(0, 2) == 0;
                    }
                    else
                    {
                        preCls = index - pre < post - index;
                    }

                    if (preCls)
                    {
                        if ((pre -= 2) < 0)
                        {
                            preCls = false;
                            post += 2;
                        }
                    }
                    else
                    {
                        if ((post += 2) >= count)
                        {
                            preCls = true;
                            pre -= 2;
                        }
                    }

                    if (preCls && pre > -1 && pre < count)
                    {
                        Centers[k] = xCells[pre];
                    }
                    else if (!preCls && post < count && post > -1)
                    {
                        Centers[k] = xCells[post];
                    }
                    else
                    {
                        // Reached only when both ends are used up, and the slot stays null.
                        Centers[k] = null;
                    }
                }
            }
            else
            {
                Centers = new Cell[] { Center };
            }
        }
        /// <summary>
        /// Picks the first cell, in array order, that shares a row with some later cell and a
        /// column with another later cell. Earlier cells are not compared, and if no cell qualifies
        /// the center is left unchanged.
        /// </summary>
        private void DetermineBombCenter()
        {
            for (int i = 0, cnt = Cells.Length - 1; i < cnt; i++)
            {
                bool hasHorizontal = false;
                bool hasVertical = false;

                Cell vcell = Cells[i];

                for (int j = i + 1, cntL = cnt + 1; j < cntL; j++)
                {
                    Cell xcell = Cells[j];

                    if (vcell.X != xcell.X && vcell.Y == xcell.Y)
                    {
                        hasHorizontal = true;
                    }
                    else if (vcell.Y != xcell.Y && vcell.X == xcell.X)
                    {
                        hasVertical = true;
                    }

                    if (hasHorizontal && hasVertical)
                    {
                        Center = vcell;

                        return;
                    }
                }
            }
        }
    }
}
