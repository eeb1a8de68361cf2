/*
 * Sorts a group of connected cells into a combination type (line of three, line bonus, bomb bonus
 * or super) by the span of their coordinates, and picks the cells where bonus runes appear. The
 * constructor works out the axis, type, shared hero class and centers once. SetHandmadeCenter can
 * later move the center to a cell the player chose, reusing the stored GameRandom for super
 * centers. Mark flags the runes, sorts Cells around Center and raises a field event. Destroy
 * removes the runes in Cells, and SpawnRunes creates bonus runes at Centers.
 */
namespace Match3.Mechanics.Mechanics
{   

    using Field;
    using Common;
    using Runes;
    
    using System;
    using System.Linq;
    using System.Collections.Generic;

    /// <summary>
    /// Combinations (5G, T, or L) describe groups of connected runes.
    /// </summary>
    public sealed class Combination
    {
        #region Constructor

        public Combination(
            Cell center,
            Cell[] cells,
            GameRandom random
        )
        {
            // Null or empty input only sets Type to Invalid, leaving Center, Cells and Centers
            // unset, so Length reports 0.
            if (cells == null || cells.Length < 1)
            {
                Type = CombinationType.Invalid;
                return;
            }
            if (center == null)
            {
                // With no center given, a cell is picked by a random index from random.Range(0,
                // cells.Length).
                center = cells[random.Range(0, cells.Length)];
            }
            Center = center;
            Cells = cells;
            // Class starts as HeroClass.All so that the bitwise AND in DetermineAxisAndType
            // narrows it to the class bits every cell shares.
            Class = HeroClass.All;
            Handmade = false;
            var rand = random;
            Random = rand;
            DetermineAxisAndType(rand);
        }
        #endregion

        #region Properties

        public CombinationType Type { get; private set; }
        public Axis Axis { get; private set; }
        public HeroClass Class { get; private set; }
        public Cell Center { get; private set; }
        public Cell[] Centers { get; private set; }
        public Cell[] Cells { get; private set; }     
        public int Length { get { return Cells == null ? 0 : Cells.Length; } }
        
        public bool Handmade { get; private set; }

        private GameRandom Random { get; set; }

        #endregion

        #region Public methods
        
        /// <summary>
        /// centerA wins if it belongs to the combination, then centerB; if neither does, nothing
        /// changes, not even Handmade.
        /// </summary>
        public void SetHandmadeCenter(Cell centerA, Cell centerB)
        {
            Cell center;
            if (centerA != null && Contains(centerA))
                center = centerA;
            else if (centerB != null && Contains(centerB))
                center = centerB;
            else
                return;
            if (center.IsWild)
                center.RuneAs<RuneWild>().Class = Class;
            
            Handmade = true;
            
            // For a two-axis shape the crossing cell found by DetermineBombCenter stays the
            // center; only the wild class and Handmade flag change.
            if (Axis != Axis.Both)
            {
                Center = center;
                // A super recomputes all its spaced centers around the new Center, while other
                // types only replace the first entry.
                if (Type == CombinationType.Super)
                    DetermineSuperCenters(Axis, Random);
                else if (Centers == null || Centers.Length < 1)
                    Centers = new Cell[] { Center };
                else
                    Centers[0] = Center;
            }
        }

        public bool Contains(Cell cell)
        {
            if (cell == null) return false;
            // Array.IndexOf compares with Equals, so the cell must be one of the instances in
            // Cells.
            return Array.IndexOf(Cells, cell) > -1;
        }
        #endregion

        #region Internal methods
        
        internal void Mark()
        {
            foreach (var cell in Cells)
                if (!cell.IsEmpty)
                    cell.Rune.IsMarked = true;
            if (Center == null)
                return;
            // Orders cells by their distance (|dx| + |dy|) from Center, nearest first.
            Array.Sort(Cells, delegate(Cell a, Cell b)
            {
                int ax = Math.Abs(a.X - Center.X);
                int bx = Math.Abs(b.X - Center.X);
                return (ax + Math.Abs(a.Y - Center.Y)).CompareTo(bx + Math.Abs(b.Y - Center.Y));
            });
            // The event is sent after sorting, so handlers see Cells nearest-first; with Center
            // (2,2), cell (2,1) at distance 1 comes before (4,3) at distance 3.
            Center.Field.Events.Send(this);
        }

        internal void Destroy()
        {
            foreach (var cell in Cells)
                if (!cell.IsEmpty)
                    cell.Rune.Destroy();
        }

        /// <summary>
        /// Runes are spawned for each entry of Centers, and a Line3 type matches no case, so it
        /// yields an empty list.
        /// </summary>
        internal List<Rune> SpawnRunes()
        {
            if (Centers == null)
                return new List<Rune>();
            var result = new List<Rune>();
            foreach (var center in Centers)
            {
                Rune rune = null;
                switch (Type)
                {
                    case CombinationType.BonusLine:
                        // The line rune runs across the combination: a horizontal match gives a
                        // vertical line rune, and a vertical one gives a horizontal rune.
                        Axis axis = Axis != Axis.Horizontal ? Axis.Horizontal : Axis.Vertical;
                        center.Field.SpawnRune(rune = new RuneBonusLine(axis, Class, center.Field), center, true);
                        break;
                    case CombinationType.BonusBomb:
                        center.Field.SpawnRune(rune = new RuneBonusBomb(1, Class, center.Field), center, true);
                        break;
                    case CombinationType.Super:
                        center.Field.SpawnRune(rune = new RuneSuperCleanUp(center.Field), center, true);
                        (rune as RuneSuper).ActivateWith(new RuneColored(Class, center.Field), false, true);
                        break;
                }
                if (rune != null)
                    result.Add(rune);
            }
            return result;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// The bounding box starts at Center and grows over all cells. For example, five cells in
        /// one row give lenX 5, which is Super; four in a row give BonusLine; a T or L shape with
        /// both spans of four or less gives BonusBomb; three in a row give Line3.
        /// </summary>
        private void DetermineAxisAndType(GameRandom random)
        {
            int minX = Center.X;
            int minY = Center.Y;
            int maxX = minX;
            int maxY = minY;
            for (int i = 0; i < Cells.Length; i++)
            {
                Cell cell = Cells[i];
                int cellX = cell.X;
                int cellY = cell.Y;
                if (cellX < minX) minX = cellX;
                else if (cellX > maxX) maxX = cellX;
                if (cellY < minY) minY = cellY;
                else if (cellY > maxY) maxY = cellY;
                Class &= cell.Class;
            }
            Axis = (Axis) 0;
            if (minX < maxX) Axis |= Axis.Horizontal;
            if (minY < maxY) Axis |= Axis.Vertical;
            int lenX = maxX - minX + 1;
            int lenY = maxY - minY + 1;
            // The crossing cell is chosen before the super checks, so an L or T with a five-long
            // arm becomes a Super centered on the crossing.
            if (Axis == Axis.Both)
                DetermineBombCenter();
            if (lenX > 4)
            {
                Type = CombinationType.Super;
                DetermineSuperCenters(Axis.Horizontal, random);
                return;
            }
            if (lenY > 4)
            {
                Type = CombinationType.Super;
                DetermineSuperCenters(Axis.Vertical, random);
                return;
            }
            if (Axis == Axis.Both)
            {
                Type = CombinationType.BonusBomb;
                Centers = new Cell[] { Center };
                return;
            }
            if (lenX > 3 || lenY > 3)
            {
                Type = CombinationType.BonusLine;
                Centers = new Cell[] { Center };
                return;
            }
            Type = CombinationType.Line3;
            Centers = new Cell[] { Center };
        }

        /// <summary>
        /// Takes the cells in Center's row (or column for Vertical), sorted by position. Five or
        /// fewer give one center; otherwise length-4 centers spread two cells apart from Center.
        /// For example, seven cells with Center at index 3 give three centers: 3, then 1 or 5 on a
        /// random tie, then the other side.
        /// </summary>
        private void DetermineSuperCenters(Axis axis, GameRandom random)
        {
            List<Cell> cells;
            switch (axis)
            {
                case Axis.Vertical:
                    cells = Cells.Where(cell => cell.X == Center.X).ToList();
                    cells.Sort(delegate(Cell a, Cell b) { return a.Y.CompareTo(b.Y); });
                    break;
                default:
                    cells = Cells.Where(cell => cell.Y == Center.Y).ToList();
                    cells.Sort(delegate(Cell a, Cell b) { return a.X.CompareTo(b.X); });
                    break;
            }
            int length = cells.Count;
            if (length <= 5)
            {
                Centers = new Cell[] { Center };
                return;
            }
            
            int center = cells.IndexOf(Center);
            if (center < 0)
            {
                Centers = new Cell[] { Center };
                return;
            }
            int count = length - 4;
            int left = center;
            int right = center;
            Centers = new Cell[count];
            Centers[0] = Center;
            for (int i = 1; i < count; i++)
            {
                // The side that has spread less is chosen, so centers alternate outward; when both
                // sides are equal, a coin flip decides.
                bool toLeft = center - left != right - center ? center - left < right - center : random.Range(0, 2) == 0;
                if (toLeft)
                {
                    // Stepping left past index 0 switches to a right step, and the branch below
                    // mirrors this at the end; if both steps fall outside the list, that slot
                    // stays null.
                    if ((left -= 2) < 0)
                    {
                        toLeft = false;
                        right += 2;
                    }
                }
                else if ((right += 2) >= length)
                {
                    toLeft = true;
                    left -= 2;
                }
                if (toLeft && left > -1 && left < length)
                    Centers[i] = cells[left];
                else if (!toLeft && right < length && right > -1)
                    Centers[i] = cells[right];
                else
                    Centers[i] = null;
            }
        }

        /// <summary>
        /// Takes the first cell, in Cells order, that has another cell in its row at a different X
        /// and another in its column at a different Y, which is the corner or junction of the
        /// shape; if none is found, Center is unchanged.
        /// </summary>
        private void DetermineBombCenter()
        {
            for (int line1 = 0, lineN1 = Cells.Length - 1; line1 <= lineN1; line1++)
            {
                bool isVertical = false;
                bool isHorizontal = false;
                Cell cell1 = Cells[line1];
                for (int line2 = 0, lineN2 = lineN1+1; line2 < lineN2; line2++)
                {
                    Cell cell2 = Cells[line2];
                    if (cell1.X != cell2.X && cell1.Y == cell2.Y)
                    {
                        isVertical = true;
                    }
                    else if (cell1.Y != cell2.Y && cell1.X == cell2.X)
                    {
                        isHorizontal = true;
                    }
                    if (isVertical && isHorizontal)
                    {
                        Center = cell1;
                        return;
                    }
                }
            }
        }

        #endregion
    }
}
