/*
 * Resolves a player's swap between two cells and any cascade that follows. Move first tries to
 * fuse two special runes into a mixture, then swaps them and tries a super-rune activation, then
 * looks for matches, and swaps back when none of these succeeds. Match finding builds a set of
 * candidate cells, then runs shape detectors from largest to smallest over that one shared set.
 * Each detector removes the cells it claims, so a cell joins at most one combination and bigger
 * shapes win. Destroy clears the combinations and leftover candidates, and Avalanche calls
 * Field.Avalanche and repeats detection until no match remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Match3.Common;
using Match3.Field;
using Match3.Runes;

using C = Match3.Field.Cell;

namespace Match3.Mechanics
{
    /// <summary>
    /// Holds no state beyond the Field it was built with; results travel through return values, out
    /// lists and the candidate set shared by the detectors.
    /// </summary>
    public sealed class Mechanics
    {
        internal Mechanics(Field.Field field)
        {
            Field = field;
        }

        internal Field.Field Field { get; private set; }

        /// <summary>
        /// Returns a MoveInfo whose Type tells which branch applied. The checks run in a fixed
        /// order: mixture, then super activation, then ordinary matches. Only the mixture branch
        /// acts before the runes are swapped.
        /// </summary>
        public MoveInfo Move(Cell from, Cell to)
        {
            // With no source cell there is nothing to deselect, so no event is sent.
            if (from == null)
            {
                return new MoveInfo(MoveType.Invalid, null, to);
            }

            if (to == null || !from.IsCanMoveTo(to))
            {
                Field.Events.Send(Events.Rune.Type.UnSelect, from);
                return new MoveInfo(MoveType.Invalid, from, to);
            }

            // Building the RuneMixture inside TryMixRunes already applies its effect when the pair
            // is valid, so the runes are not swapped in this branch.
            if (TryMixRunes(from, to))
            {
                Avalanche();
                return new MoveInfo(MoveType.MixRunes, from, to);
            }

            // The swap is made on the field before testing, because both the super check and match
            // detection read the runes at their new positions.
            Field.Events.Send(Events.Rune.Type.Move, from, to);
            Field.SwapRunes(from, to);

            // Arguments are passed as (to, from): after the swap, to holds the rune that was
            // dragged.
            if (TryActivateSuper(to, from))
            {
                Avalanche();
                return new MoveInfo(MoveType.ActivateSuper, from, to);
            }

            CombinationType activate;
            // The cast keeps the number, so MoveType values 3, 4, 5 and 10 stand for the
            // CombinationType values with the same numbers.
            if ((activate = TryDetectCombinations(to, from)) != CombinationType.Invalid)
            {
                Avalanche();
                return new MoveInfo((MoveType)activate, from, to);
            }

            // With no effect and no match, the same event and swap are repeated, which puts both
            // runes back where they started.
            Field.Events.Send(Events.Rune.Type.Move, from, to);
            Field.SwapRunes(from, to);

            return new MoveInfo(MoveType.Invalid, from, to);
        }

        /// <summary>
        /// Returns true when at least one combination was found; sentencedCells also holds
        /// candidate cells that no combination claimed.
        /// </summary>
        public bool Detect(out List<Combination> combinations, out List<Cell> sentencedCells)
        {
            DetectMatches(out combinations, out sentencedCells);
            return combinations.Count > 0;
        }

        /// <summary>
        /// Expects the two lists produced by Detect. With no combinations it does nothing, even if
        /// sentencedCells is not empty.
        /// </summary>
        public void Destroy(List<Combination> combinations, List<Cell> sentencedCells)
        {
            if (combinations == null || combinations.Count < 1)
                return;

            // Every combination is marked before any of them is destroyed.
            combinations.ForEach(c => c.Mark());
            combinations.ForEach(c => c.Destroy());

            // These are the candidates left over after detection, not the cells of the
            // combinations.
            if (sentencedCells != null)
                Field.Destroy(sentencedCells);

            var spawnedRunes = new List<Rune>();
            combinations.ForEach(c => spawnedRunes.AddRange(c.SpawnRunes()));

            // All spawned runes are flagged first, so each one still reports IsDestroyedOrMarked
            // until its own turn in the next pass, where it is unflagged and handed to
            // Rune.Destroy.
            spawnedRunes.ForEach(r => r.IsMarked = true);
            spawnedRunes.ForEach(r => { r.IsMarked = false; r.Destroy(); });
        }

        /// <summary>
        /// Recurses once per wave of matches: each detection that finds something destroys it and
        /// starts another avalanche, so it ends only when an avalanche leaves no combination.
        /// </summary>
        public void Avalanche()
        {
            Field.Avalanche();
            // With no centers, no combination is treated as handmade, and the result is Line3
            // whenever anything was found.
            if (TryDetectCombinations(null, null) != CombinationType.Invalid)
            {
                Avalanche();
            }
            else if (!Field.CheckForMovementPossibility())
            {
                // Reached only when the avalanche produced no match and
                // Field.CheckForMovementPossibility returned false.
                Field.Shuffle();
            }
        }

        /// <summary>
        /// Changes only wild runes; null or non-wild cells are ignored. TryDetectCombinations uses
        /// it to let a wild rune at a swap position match any class, then sets it back to None.
        /// </summary>
        private void SetWildClass(Cell cell, HeroClass @class)
        {
            if (cell != null && cell.IsWild)
            {
                cell.RuneAs<RuneWild>().Class = @class;
            }
        }

        /// <summary>
        /// Both cells must hold a rune. The mixture's IsValid tells whether the pair could be
        /// fused, and its constructor has already carried out the effect when it could.
        /// </summary>
        private bool TryMixRunes(Cell from, Cell to)
        {
            return !from.IsEmpty && !to.IsEmpty && new RuneMixture(from.Rune, to.Rune, Field).IsValid;
        }

        /// <summary>
        /// Each role is looked up in both cells, so it does not matter which side held the super
        /// rune. Returns true as soon as both roles are filled.
        /// </summary>
        private bool TryActivateSuper(Cell center, Cell second)
        {
            var super = center.RuneAs<RuneSuper>() ?? second.RuneAs<RuneSuper>();
            var colored = center.RuneAs<RuneColored>() ?? second.RuneAs<RuneColored>();

            if (super == null || colored == null)
                return false;

            // When RuneSuper.ActivateWith accepts the partner, destroy set to true destroys the
            // super rune at once, and its activation runs from OnDestroy.
            super.ActivateWith(colored, true);
            return true;
        }

        /// <summary>
        /// Detects and destroys all current matches and reports the strongest one the player made.
        /// centerA and centerB are the swapped cells, or both null for a cascade. Example: if a
        /// swap completes a match through centerA whose Type is above Line3, that Type is returned.
        /// A swap that only sets off an unrelated match elsewhere still returns Line3.
        /// </summary>
        private CombinationType TryDetectCombinations(Cell centerA, Cell centerB)
        {
            // Wild runes at the swap positions take class All during detection, so
            // GetSentencedCells and the line walkers accept them as part of any colored run.
            SetWildClass(centerA, HeroClass.All);
            SetWildClass(centerB, HeroClass.All);

            List<Combination> combos;
            List<Cell> sentenced;

            if (!Detect(out combos, out sentenced))
            {
                // Restored on both exits, so a wild rune leaves this method with class None.
                SetWildClass(centerA, HeroClass.None);
                SetWildClass(centerB, HeroClass.None);
                return CombinationType.Invalid;
            }

            // The starting value, and the lowest possible result, once at least one combination
            // exists.
            var type = CombinationType.Line3;

            // Reset before Destroy, so destruction and spawning see the wild runes with class None
            // again.
            SetWildClass(centerA, HeroClass.None);
            SetWildClass(centerB, HeroClass.None);

            if (centerA != null || centerB != null)
            {
                foreach (var combination in combos)
                {
                    // SetHandmadeCenter is told about both swap cells. Only combinations that then
                    // report Handmade can raise the result above Line3.
                    combination.SetHandmadeCenter(centerA, centerB);
                    if (combination.Handmade && combination.Type > type)
                    {
                        type = combination.Type;
                    }
                }
            }

            // Destroy also receives the leftover sentenced cells, so candidates that no
            // combination claimed are removed too.
            Destroy(combos, sentenced);
            return type;
        }

        /// <summary>
        /// Builds the candidate set for this round: every RuneColored with a class other than None
        /// whose cell passes Field.CheckForBaseCombinations. RuneWild starts with class None, so a
        /// wild rune enters the set only while SetWildClass has given it a class.
        /// </summary>
        private HashSet<Cell> GetSentencedCells()
        {
            var sentenced = new HashSet<Cell>();

            Field.ForEachRune<RuneColored>(rune =>
            {
                if (rune.Class != HeroClass.None && Field.CheckForBaseCombinations(rune.Cell))
                    sentenced.Add(rune.Cell);
            }, false);

            return sentenced;
        }

        private int AddLineToMatch(Cell center, Cell.AdjacentCell direction, ref HeroClass @class, int minLength, HashSet<Cell> sentenced,
            List<Cell> combo, int count, bool hasWildInMatch)
        {
            var cell = center.GetAdjacent(direction);

            // Any of these ends the run without adding the cell. hasWildInMatch is what keeps a
            // second wild rune out of one line.
            if (cell == null || cell.IsEmpty || cell.Class == HeroClass.None || (cell.IsWild && hasWildInMatch) || !sentenced.Contains(cell))
                return count;

            // Classes combine as bit flags: the run keeps only the bits every cell in it shares,
            // so a wild rune with class All fits any run.
            var comb = @class & cell.Class;
            if (comb != HeroClass.None)
            {
                if (cell.IsWild)
                    hasWildInMatch = true;

                // Example: two neighbours of class X above center, then a cell of another class.
                // The walk stops at the third cell and returns 2. With minLength 2 it adds both
                // cells, the upper one first; with minLength 3 it adds none.
                count = AddLineToMatch(cell, direction, ref comb, minLength, sentenced, combo, count + 1, hasWildInMatch);
                // The returned count is the full run length at every depth, so either the whole
                // run is added or none of it is.
                if (count >= minLength)
                {
                    combo.Add(cell);
                    @class = comb;
                }
            }

            return count;
        }

        /// <summary>
        /// True when any cell in the list holds a wild rune; a null list gives false.
        /// </summary>
        private bool HasWildInMatch(List<Cell> combo)
        {
            return combo != null && combo.FirstOrDefault(cell => cell.IsWild) != null;
        }

        /// <summary>
        /// Runs the detectors in priority order over one shared candidate set: lines of five,
        /// crosses, corners, T-shapes, lines of four, then lines of three. Each detector removes
        /// the cells it uses as it yields, so a cell already taken by a bigger shape cannot be
        /// reused by a smaller one. These lazy sequences must therefore be enumerated fully and in
        /// this order. sentenced receives the candidates that no detector claimed.
        /// </summary>
        private void DetectMatches(
            out List<Combination> combinations,
            out List<Cell> sentenced)
        {
            var sentencedSet = GetSentencedCells();

            // Every combination needs at least three cells, so with fewer candidates none can form
            // and both outputs come back empty.
            if (sentencedSet.Count < 3)
            {
                combinations = new List<Combination>();
                sentenced = new List<Cell>();
                return;
            }

            // This is only a capacity. Combinations never share cells and each has three or more,
            // so Count / 3 is the most there can be.
            combinations = new List<Combination>(sentencedSet.Count / 3);

            // Lines of five come first, so a run of five or more is kept whole before the shape
            // detectors can split it.
            foreach (var combination in DetectHorizontal(sentencedSet, 5))
                combinations.Add(combination);

            foreach (var combination in DetectVertical(sentencedSet, 5))
                combinations.Add(combination);

            // Crosses claim their cells before corners and T-shapes get to look at them.
            foreach (var combination in DetectCrosses(sentencedSet))
                combinations.Add(combination);

            foreach (var combination in DetectCorners(sentencedSet))
                combinations.Add(combination);

            foreach (var combination in DetectTShapes(sentencedSet))
                combinations.Add(combination);

            // Lines of four, then three, run last, over whatever cells the shapes left.
            foreach (var combination in DetectHorizontal(sentencedSet, 4))
                combinations.Add(combination);

            foreach (var combination in DetectVertical(sentencedSet, 4))
                combinations.Add(combination);

            foreach (var combination in DetectHorizontal(sentencedSet, 3))
                combinations.Add(combination);

            foreach (var combination in DetectVertical(sentencedSet, 3))
                combinations.Add(combination);

            sentenced = new List<Cell>(sentencedSet);
        }

        #region >>>>>>>>>> DetectCorners
        /// <summary>
        /// Finds an L shape at center. It needs an arm of at least two cells along direction, plus
        /// an arm of at least minLength cells on crossLeft or, failing that, on crossRight; the
        /// other side is then added with no minimum. Returns the combination with center included,
        /// after removing its cells from sentenced, or null with sentenced untouched.
        /// </summary>
        private Combination DetectCorner(Cell center, Cell.AdjacentCell direction, Cell.AdjacentCell crossLeft, Cell.AdjacentCell crossRight,
            HeroClass @class, int minLength, HashSet<Cell> sentenced)
        {
            var combo = new List<Cell>(7);

            // minLength 0 adds every cell of the arm, so the count check below does the filtering.
            var count = AddLineToMatch(center, direction, ref @class, 0, sentenced, combo, 0, center.IsWild);
            if (count < 2)
            {
                combo.Clear();
                return null;
            }

            // A failed attempt adds nothing to combo, because AddLineToMatch appends cells only
            // when the run reaches minLength.
            if (AddLineToMatch(center, crossLeft, ref @class, minLength, sentenced, combo, 0, HasWildInMatch(combo) || center.IsWild) < minLength)
            {
                if (AddLineToMatch(center, crossRight, ref @class, minLength, sentenced, combo, 0, HasWildInMatch(combo) || center.IsWild) < minLength)
                {
                    combo.Clear();
                    return null;
                }
                // Whatever fits on the opposite side is taken too, so the shape can carry extra
                // cells beyond the L.
                AddLineToMatch(center, crossLeft, ref @class, 0, sentenced, combo, 0, HasWildInMatch(combo) || center.IsWild);
            }
            else
            {
                AddLineToMatch(center, crossRight, ref @class, 0, sentenced, combo, 0, HasWildInMatch(combo) || center.IsWild);
            }

            // With minLength 2 this needs at least four cells around center, five with it.
            // Example: two cells above and two to the right give combo.Count 4 and a five-cell
            // corner.
            if (combo.Count >= 2 + minLength)
            {
                combo.Add(center);
                for (var i = 0; i < combo.Count; i++)
                    sentenced.Remove(combo[i]);
                return new Combination(center, combo.ToArray(), Field.Random);
            }

            combo.Clear();
            return null;
        }

        /// <summary>
        /// Tries the four orientations for each candidate cell in a fixed order and yields the
        /// first that fits; the remaining orientations are not tried for that cell.
        /// </summary>
        private IEnumerable<Combination> DetectCorners(HashSet<Cell> sentenced)
        {
            foreach (var cell in Field.Cells)
            {
                if (!cell.HasColor || !sentenced.Contains(cell))
                    continue;

                var rune = cell.RuneAs<RuneColored>();
                var @class = rune.Class;

                // The leading null only lines up the chain; the first non-null DetectCorner result
                // is used.
                var combo = null
                    ?? DetectCorner(cell, C.AdjacentCell.Above, C.AdjacentCell.Left, C.AdjacentCell.Right, @class, 2, sentenced)
                    ?? DetectCorner(cell, C.AdjacentCell.Below, C.AdjacentCell.Left, C.AdjacentCell.Right, @class, 2, sentenced)
                    ?? DetectCorner(cell, C.AdjacentCell.Left, C.AdjacentCell.Above, C.AdjacentCell.Below, @class, 2, sentenced)
                    ?? DetectCorner(cell, C.AdjacentCell.Right, C.AdjacentCell.Above, C.AdjacentCell.Below, @class, 2, sentenced)
                    ;

                if (combo != null)
                    yield return combo;
            }
        }
        #endregion

        #region >>>>>>>>>> DetectCrosses
        /// <summary>
        /// Yields a shape centered on a cell whose neighbours in Cell.Adjacent all match it, then
        /// extends every arm outward for as long as the run continues. The smallest cross is the
        /// center plus each adjacent cell; any null neighbour rules the cell out.
        /// </summary>
        private IEnumerable<Combination> DetectCrosses(HashSet<Cell> sentenced)
        {
            // One list is reused for all candidates. Each Combination gets a copy through ToArray,
            // and the list is cleared once the yield resumes.
            var combo = new List<Cell>(7);

            foreach (var cell in Field.Cells)
            {
                if (!cell.HasColor || cell.Class == HeroClass.None || !sentenced.Contains(cell))
                    continue;

                var rune = cell.Rune;
                var @class = rune.Class;

                combo.Add(cell);

                var cross = true;
                var wild = cell.IsWild;

                // Class is narrowed as each neighbour joins. wild records whether a wild rune is
                // already in the shape, so that a second one is refused.
                foreach (var adjacent in cell.Adjacent)
                {
                    if (adjacent == null || adjacent.IsEmpty || !adjacent.HasColor || adjacent.Class == HeroClass.None ||
                        (adjacent.Class == HeroClass.All && wild) || !sentenced.Contains(adjacent))
                    {
                        cross = false;
                        break;
                    }
                    var domain = @class & adjacent.Class;
                    if ((@class = domain) == HeroClass.None)
                    {
                        cross = false;
                        break;
                    }
                    if (adjacent.Class == HeroClass.All)
                        wild = true;

                    combo.Add(adjacent);
                }

                if (!cross)
                {
                    combo.Clear();
                    continue;
                }

                // Goes through the directions from Above to Right. The first neighbour in each
                // direction was already accepted above, so each walk starts one cell beyond it.
                for (var direction = C.AdjacentCell.Above; direction <= C.AdjacentCell.Right; direction++)
                {
                    var adjacent = cell.GetAdjacent(direction);
                    // Stops at a null cell or at the first cell that fails the neighbour tests;
                    // the arm keeps the cells before it.
                    while ((adjacent = adjacent.GetAdjacent(direction)) != null)
                    {
                        if (adjacent.IsEmpty || !adjacent.HasColor || adjacent.Class == HeroClass.None ||
                             (adjacent.Class == HeroClass.All && wild) || !sentenced.Contains(adjacent))
                            break;

                        var domain = @class & adjacent.Class;
                        if (domain == HeroClass.None)
                            break;

                        if (adjacent.Class == HeroClass.All)
                            wild = true;

                        combo.Add(adjacent);

                        @class = domain;
                    }
                }

                // Cells leave the candidate set before the yield, so later detectors skip them.
                combo.ForEach(c => sentenced.Remove(c));
                yield return new Combination(cell, combo.ToArray(), Field.Random);
                combo.Clear();
            }
        }
        #endregion

        #region >>>>>>>>>> DetectHorizontal&Vertical

        /// <summary>
        /// Empties a broken run but keeps its last cell if that cell is a wild rune, so it can
        /// start the next run. Example with length 3 along A, W, B, B: at the first B the run [A,
        /// W] is too short. W is kept, and the run continues as [W, B, B], which is emitted at the
        /// end.
        /// </summary>
        private void ClearCellsList(List<Cell> cells)
        {
            var count = cells.Count;
            if (count > 0)
            {
                var lastCell = cells[count - 1];
                cells.Clear();

                if (lastCell.IsWild)
                    cells.Add(lastCell);
            }
        }

        private Combination AddCellToLineMatch(Cell cell, List<Cell> combo, ref HeroClass @class, int length, HashSet<Cell> sentenced)
        {
            // A break cell closes the run: only a run of at least length cells becomes a
            // combination and leaves the candidate set, and the list is emptied either way.
            if (cell == null || cell.IsEmpty || cell.Class == HeroClass.None || !sentenced.Contains(cell))
            {
                Combination combination = null;

                if (combo.Count >= length)
                {
                    combination = new Combination(null, combo.ToArray(), Field.Random);
                    combo.ForEach(c => sentenced.Remove(c));
                }

                combo.Clear();
                return combination;
            }

            // A cell that is neither a break nor colored leaves the run as it is.
            if (cell.HasColor)
            {
                if (combo.Count < 1)
                {
                    combo.Add(cell);
                    @class = cell.Class;
                }
                else
                {
                    var comb = cell.Class;
                    var res = comb & @class;
                    // The cell joins if it shares a class with the run and is not a second wild
                    // rune.
                    if (res != HeroClass.None && (cell.Class != HeroClass.All || !HasWildInMatch(combo)))
                    {
                        @class = res;
                        combo.Add(cell);
                    }
                    else
                    {
                        Combination combination = null;
                        // A long enough run is emitted, and the cell that broke it starts a new
                        // run on its own.
                        if (combo.Count >= length)
                        {
                            combination = new Combination(null, combo.ToArray(), Field.Random);
                            combo.ForEach(c => sentenced.Remove(c));
                            combo.Clear();
                        }
                        else
                        {
                            // The run is too short. At most a trailing wild rune survives, and it
                            // is dropped too when the new cell is itself wild, which keeps one
                            // wild rune per run.
                            ClearCellsList(combo);
                            if (comb == HeroClass.All && combo.Count > 0)
                                combo.Clear();
                        }
                        @class = comb;
                        combo.Add(cell);
                        return combination;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Scans rows from bottom to top, and left to right within each row, yielding runs of at
        /// least length cells; a run of six counts when length is 5.
        /// </summary>
        private IEnumerable<Combination> DetectHorizontal(HashSet<Cell> sentenced, int length)
        {
            var combo = new List<Cell>(Field.Width);

            foreach (var row in Field.FromBottomToTop)
            {
                var @class = HeroClass.None;

                foreach (var column in Field.FromLeftToRight)
                {
                    var cell = Field.GetCell(column, row);
                    var combination = AddCellToLineMatch(cell, combo, ref @class, length, sentenced);

                    if (combination != null)
                        yield return combination;
                }
                // The closing call with a null cell ends the row's last run, so no run carries
                // over into the next row.
                var endCombo = AddCellToLineMatch(null, combo, ref @class, length, sentenced);

                if (endCombo != null)
                    yield return endCombo;
            }
        }

        /// <summary>
        /// The same scan by columns: left to right, and bottom to top within each column.
        /// </summary>
        private IEnumerable<Combination> DetectVertical(HashSet<Cell> sentenced, int length)
        {
            var combo = new List<Cell>(Field.Height);

            foreach (var column in Field.FromLeftToRight)
            {
                var @class = HeroClass.None;

                foreach (var row in Field.FromBottomToTop)
                {
                    var cell = Field.GetCell(column, row);
                    var combination = AddCellToLineMatch(cell, combo, ref @class, length, sentenced);

                    if (combination != null)
                        yield return combination;
                }
                var endCombo = AddCellToLineMatch(null, combo, ref @class, length, sentenced);

                if (endCombo != null)
                    yield return endCombo;
            }
        }

        #endregion

        #region >>>>>>>>>> DetectTShape
        /// <summary>
        /// Finds a T at center: a stem of at least two cells along direction, and at least
        /// minLength cells on each of crossLeft and crossRight. Returns the combination with
        /// center, after removing its cells from sentenced, or null with sentenced untouched.
        /// </summary>
        private Combination DetectTShape(Cell center, Cell.AdjacentCell direction, Cell.AdjacentCell crossLeft, Cell.AdjacentCell crossRight,
            HeroClass @class, int minLength, HashSet<Cell> sentenced)
        {
            var combo = new List<Cell>(7);

            var count = AddLineToMatch(center, direction, ref @class, 0, sentenced, combo, 0, center.IsWild);
            if (count < 2)
            {
                combo.Clear();
                return null;
            }

            // The left bar must reach minLength or the shape is rejected. crossRight is walked
            // with no minimum, so its cells are added first and then checked through the returned
            // count.
            if (AddLineToMatch(center, crossLeft, ref @class, minLength, sentenced, combo, 0, HasWildInMatch(combo) || center.IsWild) < minLength)
            {
                combo.Clear();
                return null;
            }

            if (AddLineToMatch(center, crossRight, ref @class, 0, sentenced, combo, 0, HasWildInMatch(combo) || center.IsWild) < minLength)
            {
                combo.Clear();
                return null;
            }

            // With minLength 1 this needs four cells around center: two in the stem and one on
            // each side, five in all.
            if (combo.Count >= 2 + minLength + minLength)
            {
                combo.Add(center);
                combo.ForEach(cell => sentenced.Remove(cell));
                return new Combination(center, combo.ToArray(), Field.Random);
            }

            combo.Clear();
            return null;
        }

        /// <summary>
        /// Runs after crosses and corners, so it sees only the candidates those shapes left; for
        /// each cell, the first orientation that fits wins.
        /// </summary>
        private IEnumerable<Combination> DetectTShapes(HashSet<Cell> sentenced)
        {
            foreach (var cell in Field.Cells)
            {
                if (!cell.HasColor || cell.Class == HeroClass.None || !sentenced.Contains(cell))
                    continue;

                var rune = cell.Rune;
                var @class = rune.Class;

                var combo = null
                    ?? DetectTShape(cell, C.AdjacentCell.Above, C.AdjacentCell.Left, C.AdjacentCell.Right, @class, 1, sentenced)
                    ?? DetectTShape(cell, C.AdjacentCell.Below, C.AdjacentCell.Left, C.AdjacentCell.Right, @class, 1, sentenced)
                    ?? DetectTShape(cell, C.AdjacentCell.Left, C.AdjacentCell.Above, C.AdjacentCell.Below, @class, 1, sentenced)
                    ?? DetectTShape(cell, C.AdjacentCell.Right, C.AdjacentCell.Above, C.AdjacentCell.Below, @class, 1, sentenced)
                    ;

                if (combo != null)
                    yield return combo;
            }
        }
        #endregion

        /// <summary>
        /// Result type of Move. Values 3, 4, 5 and 10 come from casting the detected
        /// CombinationType, while 20 and 21 mark the super activation and mixture branches.
        /// </summary>
        public enum MoveType
        {
            Invalid = 0,
            Line3 = 3,
            BonusLine = 4,
            BonusBomb = 5,
            BonusSuper = 10,
            ActivateSuper = 20,
            MixRunes = 21
        }

        /// <summary>
        /// Outcome of one Move call, with the cells as they were passed in; From is null when no
        /// source cell was given.
        /// </summary>
        public sealed class MoveInfo
        {
            internal MoveInfo(MoveType type, Cell from, Cell to)
            {
                Type = type;
                From = from;
                To = to;
            }

            public MoveType Type { get; private set; }
            public Cell From { get; private set; }
            public Cell To { get; private set; }
        }
    }
}
