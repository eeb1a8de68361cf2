/*
 * Owns a match-three board's cells and every operation that decides which rune sits where. These
 * cover refilling after matches, building a board from the planner, a copied field or a server
 * state, shuffling, and destroying or converting areas. Runes and cells point at each other, and
 * SetRune and SwapRunes keep both sides of that link in step. Changes go out through Events,
 * mostly wrapped in AvalancheStart and AvalancheEnd, with CreateInstance, Fall, Destroy and
 * Conversion messages between them. If a new board has no move, CheckForMovementPossibility and
 * the private SwapRunes search for a pair swap that makes one.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using Match3.Events;
using Match3.Runes;
using Match3.Common;
using Rune = Match3.Runes.Rune;

namespace Match3.Field
{
  public sealed partial class Field
  {
    /// <summary>
    /// One Cell per slot, row-major with index x + y * Width, created once in the constructor.
    /// </summary>
    private readonly Cell[] cells;
    /// <summary>
    /// Swaps are tried only upward and rightward; scanning every cell this way still covers each
    /// adjacent pair once.
    /// </summary>
    private readonly Cell.AdjacentCell[] ADJACENTS = new[] { Cell.AdjacentCell.Above, Cell.AdjacentCell.Right };

    public Field(int width, int height, bool tutorial)
    {
      Width = width;
      Height = height;
      Tutorial = tutorial;
      cells = new Cell[Width * Height];
      // All cells exist before any UpdateAdjacentCells call, so neighbour links can reach cells
      // created later.
      for (int i = 0, length = cells.Length; i < length; i++)
        cells[i] = new Cell(i, this);
      for (int i = 0, length = cells.Length; i < length; i++)
        cells[i].UpdateAdjacentCells();
      AvalancheVectorIsLeft = true;
      Random = new GameRandom();
      Events = new Manager();
      Mechanics = new Mechanics.Mechanics(this);
            // Must follow the assignment of Random, which the planner shares.
            generator = new Generator(width, height, Random);
    }

    #region Avalanche

    /// <summary>
    /// Refills empty cells, visiting them in index order from row 0. In tutorial mode, runes first
    /// drop without spawning; the planner is then seeded from the resulting board and plans only
    /// the gaps, so new runes avoid lines with what remained. A second pass then drops and spawns.
    /// Otherwise a fresh plan is made and a single pass drops and spawns from it.
    /// </summary>
    internal void Avalanche()
    {
      Events.Send(Match3.Events.Avalanche.AvalancheStart);
      if (Tutorial)
      {
        foreach (Cell cell in cells)
          if (cell.IsEmpty)
          {
            Cell source = TryFall(cell, false);

            if (source != null)
            {
              Events.Send(Match3.Events.Rune.Type.Fall, source, cell);
              // Moves the found rune into the empty cell and leaves its source empty, so a later
              // iteration can fill that source in turn.
              SwapRunes(cell, source);
            }
          }
        generator.Fill(this);
        generator.Generate(true, false);
        foreach (Cell cell in cells)
          if (cell.IsEmpty)
          {
            Cell source = TryFall(cell, true);

            if (source != null)
            {
              Events.Send(Match3.Events.Rune.Type.Fall, source, cell);
              SwapRunes(cell, source);
            }
          }
      }
      else
      {
        generator.Generate(true, true);
        foreach (Cell cell in cells)
          if (cell.IsEmpty)
          {
            Cell source = TryFall(cell, true);

            if (source != null)
            {
              Events.Send(Match3.Events.Rune.Type.Fall, source, cell);
              SwapRunes(cell, source);
            }
          }
      }
      Events.Send(Match3.Events.Avalanche.AvalancheEnd);
    }

    /// <summary>
    /// Climbs through empty cells to the first occupied one and returns it if movable; an immovable
    /// rune blocks the column. Reaching an empty top cell spawns a rune there, using the class
    /// planned for dstCell rather than for the top cell, and returns that top cell as the source.
    /// </summary>
    private Cell TryFallVertical(Cell cell, Cell dstCell, bool allowNewRunes)
    {
      if (cell == null)
        return null;

      if (cell.IsEmpty)
      {
        if (cell.Above != null)
          return TryFallVertical(cell.Above, dstCell, allowNewRunes);
        if (!allowNewRunes)
          return null;
        SpawnRune(generator.Get(dstCell.X, dstCell.Y), cell, false);
        return cell;
      }

      return cell.IsMovable ? cell : null;
    }

    /// <summary>
    /// Called only when cell has a cell above. When both diagonal neighbours hold movable runes,
    /// the flag flips before choosing, so repeated calls alternate sides. When neither is movable,
    /// it searches for a source above the diagonal cells, starting on the side the flag names, and
    /// the caller moves that rune straight into cell.
    /// </summary>
    private Cell TryFallDiagonal(Cell cell)
    {
      Cell left = cell.Above.Left;
      Cell right = cell.Above.Right;
      bool leftMovable = left != null && left.IsMovable;
      bool rightMovable = right != null && right.IsMovable;

      if (leftMovable && rightMovable)
      {
        AvalancheVectorIsLeft = !AvalancheVectorIsLeft;
        return AvalancheVectorIsLeft ? left : right;
      }
      if (leftMovable)
        return left;
      if (rightMovable)
        return right;
      if (left == null && right == null)
        return null;

      if (!AvalancheVectorIsLeft)
      {
        Cell temp = left;
        left = right;
        right = temp;
      }
      return TryFall(left, true) ?? TryFall(right, true);
    }

    /// <summary>
    /// Finds the cell whose rune should move into cell: straight above first, then diagonally, but
    /// only when spawning is allowed. A cell with nothing above spawns into itself and returns
    /// itself, and the caller's SwapRunes then does nothing because both arguments are the same
    /// cell.
    /// </summary>
    private Cell TryFall(Cell cell, bool allowNewRunes = true)
    {
      if (cell == null)
        return null;

      if (cell.Above != null)
        return TryFallVertical(cell.Above, cell, allowNewRunes) ?? (allowNewRunes ? TryFallDiagonal(cell) : null);

      if (!allowNewRunes)
        return null;

      Rune rune = SpawnRune(generator.Get(cell.X, cell.Y), cell, false);
      return rune != null ? cell : null;
    }

    #endregion
    #region Properties

    public bool Tutorial { get; private set; }
    public int Width { get; private set; }
    public int Height { get; private set; }
    public Cell[] Cells { get { return cells; } }
    public GameRandom Random { get; private set; }
    public Manager Events { get; private set; }
    public Mechanics.Mechanics Mechanics { get; private set; }
    internal bool AvalancheVectorIsLeft { get; set; }
    internal bool AvalancheVectorIsRight { get { return !AvalancheVectorIsLeft; } set { AvalancheVectorIsLeft = !value; } }

    /// <summary> Last Row [0; Height) </summary>
    public IEnumerable<int> FromTopToBottom
    {
      get
      {
        for (int y = Height - 1; y > -1; y--)
          yield return y;
      }
    }

    /// <summary> Below Row [0; Height) </summary>
    public IEnumerable<int> FromBottomToTop
    {
      get
      {
        for (int y = 0, height = Height; y < height; y++)
          yield return y;
      }
    }

    /// <summary> First Column [0; Width) </summary>
    public IEnumerable<int> FromLeftToRight
    {
      get
      {
        for (int x = 0, width = Width; x < width; x++)
          yield return x;
      }
    }

    /// <summary> Final Column [0; Width) </summary>
    public IEnumerable<int> FromRightToLeft
    {
      get
      {
        for (int x = Width - 1; x > -1; x--)
          yield return x;
      }
    }

    #endregion
    #region States

    /// <summary>
    /// Passes the per-class weights to the planner behind every later Generate, Avalanche and
    /// Shuffle.
    /// </summary>
    public void SetChances(IEnumerable<KeyValuePair<HeroClass, int>> runeChances)
    {
      generator.SetChances(runeChances);
    }

    #endregion
    #region Utilities

    public Cell GetCell(int id)
    {
      return cells != null && id > -1 && id < cells.Length ? cells[id] : null;
    }

    /// <summary>
    /// x and y are checked separately, so (Width, 0) gives null instead of wrapping to the next
    /// row.
    /// </summary>
    public Cell GetCell(int x, int y)
    {
      return x < 0 || y < 0 || x >= Width || y >= Height ? null : GetCell(x + y*Width);
    }

    public void SwapRunes(Rune a, Rune b)
    {
      SwapRunes(a != null ? a.Cell : null, b != null ? b.Cell : null);
    }

    /// <summary>
    /// Exchanges runes and updates each rune's Cell back-reference. One side may be empty, which
    /// moves a single rune. Both null, or the same cell twice, does nothing.
    /// </summary>
    public void SwapRunes(Cell a, Cell b)
    {
      if (a == null && b == null || a == b)
        return;

      var runeA = a != null ? a.Rune : null;
      var runeB = b != null ? b.Rune : null;
      if (runeA != null)
        runeA.Cell = b;
      if (runeB != null)
        runeB.Cell = a;
      if (a != null)
        a.Rune = runeB;
      if (b != null)
        b.Rune = runeA;
    }

    public void ForEachCell(Action<Cell> action)
    {
      if (action != null && cells != null)
      {
        for (int i = 0, length = cells.Length; i < length; i++)
        {
          Cell cell = cells[i];

          if (cell != null)
            action(cell);
        }
      }
    }

    public void ForEachEmptyCell(Action<Cell> action)
    {
      if (action != null && cells != null)
      {
        for (int i = 0, length = cells.Length; i < length; i++)
        {
          Cell cell = cells[i];

          if (cell != null && cell.IsEmpty)
            action(cell);
        }
      }
    }

    public void ForEachNotEmptyCell(Action<Cell> action)
    {
      if (action != null && cells != null)
      {
        for (int i = 0, length = cells.Length; i < length; i++)
        {
					Cell cell = cells[i];

					if (cell != null && !cell.IsEmpty)
						action(cell);
				}
      }
    }

    public void ForEachRune<T>(Action<T> action, bool typesEquals = false) where T : Rune
    {
      if (action != null && cells != null)
      {
        for (int i = 0, length = cells.Length; i < length; i++)
        {
					Cell cell = cells[i];

					// With typesEquals the rune must be exactly of type T; otherwise subclasses
					// pass through RuneIs.
					if (cell != null && !cell.IsEmpty && cell.RuneIs<T>() && (!typesEquals || cell.Rune.GetType().Equals(typeof(T))))
						action(cell.RuneAs<T>());
				}
      }
    }

    public void ForEachRune<T>(Action<T> action, HeroClass @class) where T : Rune
    {
      if (action != null && cells != null)
      {
        for (int i = 0, length = cells.Length; i < length; i++)
        {
          Cell cell = cells[i];

          if (cell != null && cell.RuneIs<T>() && cell.Class.Intersects(@class))
            action(cell.RuneAs<T>());
        }
      }
    }

    /// <summary>
    /// Visits occupied cells in whole rows within radius of center (Horizontal) and whole columns
    /// (Vertical). For radius &gt; 0 it also visits a diamond reaching radius + 1 cells from center
    /// by Manhattan distance. A cell covered by several parts is passed several times, so callers
    /// deduplicate.
    /// </summary>
    public void ForEachRune(Cell center, Axis axis, int radius, Action<Rune> action)
    {
      radius = radius > -1 ? radius : 0;
      int min_x = center.X - radius;
      int min_y = center.Y - radius;
      int max_x = center.X + radius;
      int max_y = center.Y + radius;

      if ((axis & Axis.Horizontal) == Axis.Horizontal)
      {
        for (int y = min_y; y <= max_y; y++)
        {
					for (int x = 0, width = Width; x < width; x++)
          {
						var cell = GetCell(x, y);

						if (cell != null && !cell.IsEmpty)
							action(cell.Rune);
					}
				}
      }

      if ((axis & Axis.Vertical) == Axis.Vertical)
      {
        for (int x = min_x; x <= max_x; x++)
        {
					for (int y = 0, height = Height; y < height; y++)
					{
						var cell = GetCell(x, y);

						if (cell != null && !cell.IsEmpty)
							action(cell.Rune);
					}
				}
      }

      if (radius > 0)
      {
        min_y--;
        max_y++;
        // The y++ runs before the segment update, so the half-width grows up to center.Y and then
        // shrinks. Example with radius 1 and center.Y 5: rows 3 to 7 get half-widths 0, 1, 2, 1,
        // 0.
        for (int y = min_y, segment = 0; y <= max_y; y++, segment += y <= center.Y ? 1 : -1)
        {
          for (int x = center.X - segment; x <= center.X + segment; x++)
          {
						var cell = GetCell(x, y);

						if (cell != null && !cell.IsEmpty)
							action(cell.Rune);
					}
				}
      }
    }

    public int RunesCount(HeroClass @class, bool useFlags = true)
    {
      int result = 0;
      for (int i = 0, length = cells.Length; i < length; i++)
      {
        Cell cell = cells[i];

        if (cell != null)
        {
          HeroClass cell_class = cell.Class;

          if (cell_class == @class || (useFlags && cell_class.Contains(@class)))
            result++;
        }
      }
      return result;
    }

    public int RunesCount<T>() where T : Rune
    {
      int result = 0;
      for (int i = 0, length = cells.Length; i < length; i++)
      {
        Cell cell = cells[i];

        if (cell != null && cell.RuneIs<T>())
          result++;
      }
      return result;
    }

    public int RunesCount<T>(HeroClass @class, bool useFlags = true) where T : Rune
    {
      int result = 0;
      for (int i = 0, length = cells.Length; i < length; i++)
      {
        Cell cell = cells[i];

        if (cell != null && cell.RuneIs<T>())
        {
          HeroClass cell_class = cell.Class;

          if (cell_class == @class || (useFlags && cell_class.Contains(@class)))
            result++;
        }
      }
      return result;
    }

    /// <summary>
    /// Null or a different size returns false rather than true; Difference relies on this to fall
    /// back to ToString.
    /// </summary>
    public bool IsDifferent(Field other)
    {
      if (other == null || other.Width != Width || other.Height != Height)
        return false;

      foreach (int y in FromTopToBottom)
        foreach (int x in FromLeftToRight)
          if (!GetCell(x, y).RunesEquals(other.GetCell(x, y)))
            return true;

      return false;
    }

    /// <summary>
    /// Same layout as ToString, but each differing cell gets a leading '!'. The padding thresholds
    /// drop by one (3 instead of 4, 6 instead of 7) so the columns stay aligned.
    /// </summary>
    public string Difference(Field other)
    {
      if (cells.Length < 1)
        return "Invalid field";
      if (other == null || !IsDifferent(other))
        return ToString();

      var builder = new StringBuilder();
      builder.Append("Field:\n{");
      foreach (int y in FromTopToBottom)
      {
        builder.Append("\n\t");
        foreach (int x in FromLeftToRight)
        {
          Cell cell = GetCell(x, y);
          bool different = !cell.RunesEquals(other.GetCell(x, y));

          if (different)
            builder.Append('!');
          if (cell.IsEmpty)
          {
            builder.Append("-\t\t");
            continue;
          }
          if (cell.IsSimple)
          {
            var str = cell.Class.ToShortString();
            if (str.Length < (different ? 3 : 4))
              builder.Append(str).Append("\t\t");
            else
              builder.Append(str).Append('\t');
            continue;
          }
          if (cell.IsWild)
          {
            builder.Append("wild\t");
            continue;
          }
          if (cell.IsBonus)
          {
            var str = cell.Class.ToShortString();
            builder.Append(str);
            int c = str.Length;
            while (c < (different ? 6 : 7)) { builder.Append(' '); c++; }
            if (cell.Rune is RuneBonusBomb)
              builder.Append('E');
            else if (cell.Rune is RuneBonusLine)
              switch (cell.RuneAs<RuneBonusLine>().Axis)
              {
                case Axis.Vertical:
                  builder.Append('V'); break;
                case Axis.Horizontal:
                  builder.Append('H'); break;
                default:
                  builder.Append('?'); break;
              }
            else
              builder.Append('?');
            builder.Append('\t');
            continue;
          }
          if (cell.IsSuper)
          {
            builder.Append(cell.RuneIs<RuneSuperCleanUp>() ? "cleanup\t" : "?\t");
            continue;
          }
          builder.Append("?\t\t");
        }
      }
      builder.Append("\n}");
      return builder.ToString();
    }

    /// <summary>
    /// Prints row Height - 1 first. Each cell gets one tab-aligned token: '-' for empty, the short
    /// class for simple, 'wild', the short class padded to 7 plus E, V or H for a bonus, or
    /// 'cleanup'.
    /// </summary>
    public override string ToString()
    {
      if (cells.Length < 1)
        return "Invalid field";

      var builder = new StringBuilder();
      builder.Append("Field:\n{");
      foreach (int y in FromTopToBottom)
      {
        builder.Append("\n\t");
        foreach (int x in FromLeftToRight)
        {
          Cell cell = GetCell(x, y);

          if (cell.IsEmpty)
          {
            builder.Append("-\t\t");
            continue;
          }
          if (cell.IsSimple)
          {
            var str = cell.Class.ToShortString();
            if (str.Length < 4)
              builder.Append(str).Append("\t\t");
            else
              builder.Append(str).Append('\t');
            continue;
          }
          if (cell.IsWild)
          {
            builder.Append("wild\t");
            continue;
          }
          if (cell.IsBonus)
          {
            var str = cell.Class.ToShortString();
            builder.Append(str);
            for (int c = str.Length; c < 7; c++) builder.Append(' ');
            if (cell.Rune is RuneBonusBomb)
              builder.Append('E');
            else if (cell.Rune is RuneBonusLine)
              switch (cell.RuneAs<RuneBonusLine>().Axis)
              {
                case Axis.Vertical:
                  builder.Append('V'); break;
                case Axis.Horizontal:
                  builder.Append('H'); break;
                default:
                  builder.Append('?'); break;
              }
            else
              builder.Append('?');
            builder.Append('\t');
            continue;
          }
          if (cell.IsSuper)
          {
            builder.Append(cell.RuneIs<RuneSuperCleanUp>() ? "cleanup\t" : "?\t");
            continue;
          }
          builder.Append("?\t\t");
        }
      }
      builder.Append("\n}");
      return builder.ToString();
    }

    #endregion
    #region Destroying Operations

    /// <summary>
    /// Collects every rune except center's, turning off on-destroy activation first when onlyBase
    /// is false. DestroyRunes then adds the center rune and processes the batch.
    /// </summary>
    public void DestroyAll(Cell center, bool onlyBase)
    {
      if (center == null)
        return;

      var destroyedRunes = new List<Rune>();
      ForEachRune<Rune>(rune => DeactivateAndDestroyRune(destroyedRunes, rune, center, onlyBase), false);
      DestroyRunes(destroyedRunes, center);
    }

    public void Destroy(Cell center, bool onlyBase, HeroClass @class)
    {
      if (center == null)
        return;

      var destroyedRunes = new List<Rune>();
      ForEachRune<Rune>(rune => DeactivateAndDestroyRune(destroyedRunes, rune, center, onlyBase), @class);
      DestroyRunes(destroyedRunes, center);
    }

    /// <summary>
    /// Unlike the two overloads above, this one leaves activation on, so bonus runes hit here still
    /// trigger. DestroyRune drops duplicates from overlapping rows, columns and diamond.
    /// </summary>
    public void Destroy(Cell center, bool onlyBase, Axis axis, int radius)
    {
      if (center == null)
        return;

      var destroyedRunes = new List<Rune>();
      ForEachRune(center, axis, radius, rune => DestroyRune(destroyedRunes, rune, center, onlyBase));
      DestroyRunes(destroyedRunes, center);
    }

    public void Destroy(List<Cell> cells)
    {
      if (cells == null || cells.Count < 1)
        return;
      // This filter changes the caller's list.
      cells.RemoveAll(cell => cell.IsEmpty || cell.Rune.IsDestroyed || cell.Rune.IsMarked);
      if (cells.Count < 1)
        return;

      // Center is the cell nearest the integer mean position by Manhattan distance. Example: x 0,
      // 1, 2 in one row give centerX 1, so the middle cell leads. Ties are ordered arbitrarily by
      // List.Sort.
      int centerX = 0, centerY = 0;
      foreach (Cell cell in cells)
      {
        centerX += cell.X;
        centerY += cell.Y;
      }
      centerX /= cells.Count;
      centerY /= cells.Count;

      cells.Sort((a, b) => (Math.Abs(a.X - centerX) + Math.Abs(a.Y - centerY)).CompareTo(Math.Abs(b.X - centerX) + Math.Abs(b.Y - centerY)));
      // The center is destroyed with its activation still on (deactivateCenter false).
      DestroyRunes(cells.Select(cell => cell.Rune).ToList(), cells[0], false, false);
    }

    public void Destroy(Cell cell)
    {
      Destroy(new[] { cell }.ToList());
    }

    /// <summary>
    /// Replaces every occupied cell except center with createRune's rune. With needDestroy, the new
    /// runes are then destroyed together with center.
    /// </summary>
    public void ConvertAll(Cell center, bool onlyBase, bool needDestroy, Func<Cell, Rune> createRune)
    {
      if (center == null || createRune == null)
        return;

      var destroyedRunes = needDestroy ? new List<Rune>() : null;
      ForEachNotEmptyCell(cell => ConvertRune(destroyedRunes, cell, center, onlyBase, createRune, needDestroy));
      if (needDestroy)
        DestroyRunes(destroyedRunes, center);
    }

    public void Convert(Cell center, bool onlyBase, bool needDestroy, HeroClass @class, Func<Cell, Rune> createRune)
    {
      if (center == null || createRune == null)
        return;

      var destroyedRunes = needDestroy ? new List<Rune>() : null;
      ForEachRune<Rune>(rune => ConvertRune(destroyedRunes, rune.Cell, center, onlyBase, createRune, needDestroy), @class);
      if (needDestroy)
        DestroyRunes(destroyedRunes, center);
    }

    public void Convert(Cell center, bool onlyBase, bool needDestroy, Axis axis, int radius, Func<Cell, Rune> createRune)
    {
      if (center == null || createRune == null)
        return;

      var destroyedRunes = needDestroy ? new List<Rune>() : null;
      // The area walk can report a cell more than once, and conversion replaces its rune, so the
      // set keeps each cell to one conversion.
      var visitedCells = new HashSet<Cell>();
      ForEachRune(center, axis, radius, rune =>
      {
        if (visitedCells.Add(rune.Cell))
          ConvertRune(destroyedRunes, rune.Cell, center, onlyBase, createRune, needDestroy);
      });
      if (needDestroy)
        DestroyRunes(destroyedRunes, center);
    }

    public void Convert(Cell cell, Func<Cell, Rune> createRune)
    {
      if (cell == null || createRune == null)
        return;
      ConvertRune(null, cell, null, false, createRune, false);
    }

    /// <summary>
    /// Passes null as center to ConvertRune, so a center inside cells is converted too; center only
    /// anchors the later destruction.
    /// </summary>
    public void Convert(Cell center, List<Cell> cells, bool needDestroy, Func<Cell, Rune> createRune)
    {
      if (center == null || createRune == null || cells == null || cells.Count < 1)
        return;
      var destroyedRunes = needDestroy ? new List<Rune>() : null;
      foreach (var cell in cells)
        ConvertRune(destroyedRunes, cell, null, false, createRune, needDestroy);
      if (needDestroy)
        DestroyRunes(destroyedRunes, center);
    }

    private void DestroyRune(List<Rune> destroyedRunes, Cell cell, Cell center, bool onlyBase)
    {
      if (cell != null && !cell.IsEmpty)
        DestroyRune(destroyedRunes, cell.Rune, center, onlyBase);
    }

    /// <summary>
    /// Adds a rune once, skipping runes already destroyed or marked and the rune on center. With
    /// onlyBase, only simple or wild runes qualify.
    /// </summary>
    private void DestroyRune(List<Rune> destroyedRunes, Rune rune, Cell center, bool onlyBase)
    {
      if (rune != null && !rune.IsDestroyed && !rune.IsMarked && rune.Cell != center)
        if (!onlyBase || rune.Cell.IsSimple || rune.Cell.IsWild)
          if (!destroyedRunes.Contains(rune))
            destroyedRunes.Add(rune);
    }

    /// <summary>
    /// The old rune loses activation and is destroyed before its replacement is spawned without an
    /// Emergence event. The Conversion event carries the old rune, and the list receives the new
    /// one.
    /// </summary>
    private void ConvertRune(List<Rune> destroyedRunes, Cell cell, Cell center, bool onlyBase, Func<Cell, Rune> createRune, bool destroyAfterConvertion)
    {
      if (cell != null && !cell.IsEmpty && cell != center && createRune != null)
        if (!onlyBase || cell.IsSimple || cell.IsWild)
        {
          Rune rune = cell.Rune;

          DeactivateRune(rune);
          rune.Destroy();
          SpawnRune(createRune(cell), cell, false);
          Events.Send(new Conversion(cell, destroyAfterConvertion, new[] { rune }));
          if (destroyedRunes != null)
            destroyedRunes.Add(cell.Rune);
        }
    }

    private void DeactivateRune(Rune rune)
    {
      if (rune is IRuneActivatable)
        (rune as IRuneActivatable).ActivateOnDestroy = false;
    }

    private void DeactivateAndDestroyRune(List<Rune> destroyedRunes, Rune rune, Cell center, bool onlyBase)
    {
      if (!onlyBase)
        DeactivateRune(rune);
      DestroyRune(destroyedRunes, rune, center, onlyBase);
    }

    /// <summary>
    /// Center's rune joins the list; passing null as center gets it past DestroyRune's center
    /// check. Every rune is marked before the event, so DestroyRune skips these runes while the
    /// batch is being processed. Super runes activate with the center rune instead of being
    /// destroyed. useEmptyList sends a null list in the event.
    /// </summary>
    private void DestroyRunes(List<Rune> destroyedRunes, Cell center, bool useEmptyList = false, bool deactivateCenter = true)
    {
      if (!center.IsEmpty)
      {
        if (deactivateCenter)
          DeactivateRune(center.Rune);
        DestroyRune(destroyedRunes, center, null, false);
      }

      destroyedRunes.ForEach(rune => rune.IsMarked = true);
      Events.Send(new Destroy(center, useEmptyList ? null : destroyedRunes));
      destroyedRunes.ForEach(rune =>
      {
        if (rune as RuneSuper != null)
          (rune as RuneSuper).ActivateWith(center.Rune, true, true);
        else
          rune.Destroy();
      });
    }

    #endregion
    #region Fill Operations

    /// <summary>
    /// Builds a fresh board. Runes are placed silently through SetRune, and a board without moves
    /// is repaired before CreateInstance and in-place Fall events announce every cell.
    /// </summary>
    public void Generate(bool allowOnlyMatch3)
    {
      DestroyRunes();
      generator.Generate(true, true);
      if (allowOnlyMatch3)
        generator.AllowOnlyMatch3();
      ForEachCell(cell =>
      {
        var @class = generator.Get(cell.X, cell.Y);
        Rune rune = @class == HeroClass.All ? (Rune)new RuneWild(this) : new RuneColored(@class, this);

        SetRune(cell, rune);
      });
      if (!CheckForMovementPossibility())
        SwapRunes();
      Events.Send(Match3.Events.Avalanche.AvalancheStart);
      ForEachCell(cell =>
      {
        Events.Send(Match3.Events.Rune.Type.CreateInstance, cell);
        Events.Send(Match3.Events.Rune.Type.Fall, cell, cell);
      });
      Events.Send(Match3.Events.Avalanche.AvalancheEnd);
    }

    /// <summary>
    /// A class of value 0 from actionCreateRune leaves the cell empty, because SpawnRune rejects
    /// it.
    /// </summary>
    public void Generate(Func<Cell, HeroClass> actionCreateRune)
    {
      if (actionCreateRune == null)
        return;
      DestroyRunes();
      Events.Send(Match3.Events.Avalanche.AvalancheStart);
      ForEachCell(cell =>
      {
        if (!cell.IsEmpty)
        {
          cell.Rune.Cell = null;
          cell.Rune = null;
        }
        SpawnRune(actionCreateRune(cell), cell);
      });
      ForEachCell(cell => { Events.Send(Match3.Events.Rune.Type.Fall, cell, cell); });
      Events.Send(Match3.Events.Avalanche.AvalancheEnd);
    }

    /// <summary>
    /// Recreates simple, wild, line, bomb and cleanup runes at the same coordinates; other kinds
    /// leave the cell empty. The seed is copied last, so later draws continue from the source
    /// field's seed.
    /// </summary>
    public void Generate(Field field)
    {
      if (field == null)
        return;
      DestroyRunes();
      Events.Send(Match3.Events.Avalanche.AvalancheStart);
      field.ForEachRune<Rune>(rune =>
      {
        Cell cell = GetCell(rune.Cell.X, rune.Cell.Y);

        if (cell != null)
        {
          Rune newRune = null;
          if (rune.Cell.IsSimple)
            newRune = CreateRune(rune.Class);
          else if (rune.Cell.IsWild)
            newRune = CreateRune(HeroClass.All);
          else if (rune.Cell.IsBonus)
          {
            if (rune.Cell.RuneIs<RuneBonusLine>())
              newRune = new RuneBonusLine((rune as RuneBonusLine).Axis, rune.Class, this);
            else if (rune.Cell.RuneIs<RuneBonusBomb>())
              newRune = new RuneBonusBomb((rune as RuneBonusBomb).Radius, rune.Class, this);
          }
          else if (rune.Cell.IsSuper && rune.Cell.RuneIs<RuneSuperCleanUp>())
            newRune = new RuneSuperCleanUp(this);
          if (newRune != null)
          {
            if (!cell.IsEmpty)
            {
              cell.Rune.Cell = null;
              cell.Rune = null;
            }
            SpawnRune(newRune, cell);
          }
        }
      }, false);
      ForEachCell(cell => { Events.Send(Match3.Events.Rune.Type.Fall, cell, cell); });
      Events.Send(Match3.Events.Avalanche.AvalancheEnd);
      Random.Seed = field.Random.Seed;
    }

    public void Generate(Protocol.PvP.GameState.FieldState field)
    {
      if (field == null)
        return;
      DestroyRunes();
      Events.Send(Match3.Events.Avalanche.AvalancheStart);

      int index = 0;
      // Runes map to cells in index order, and a rune beyond the last cell throws.
      foreach (var rune in field.Runes)
      {
        Cell cell = GetCell(index++);
        if (cell == null)
          throw new Exception(string.Concat("Сервер думает, что у нас есть ячейка {x: ", (index - 1) % Width, ", y: ", (index - 1) / Width, "}"));

        Rune newRune = null;
        // The low five bits give the class, with ClassAll mapped to HeroClass.All. The kind bits
        // are tested in order: 0x80 super, which needs 0x1000 for cleanup; 0x40 bonus, with 0x400
        // for a radius-1 bomb, 0x100 for a vertical line or 0x200 for a horizontal line. Then
        // 0x8000 means wild, and any other nonzero value a plain rune. Zero leaves the cell empty,
        // and an unmatched super or bonus throws.
        var runeType = (Protocol.PvP.GameState.FieldState.Rune)((ushort)rune & 0b_0000_0000_0001_1111);
        HeroClass runeClass = runeType == Protocol.PvP.GameState.FieldState.Rune.ClassAll ? HeroClass.All : (HeroClass)runeType;
        if (((ushort)rune & 0b_0000_0000_1000_0000) == 0b_0000_0000_1000_0000) // супер
          if (((ushort)rune & 0b_0001_0000_1000_0000) == 0b_0001_0000_1000_0000) // чиститель
            newRune = new RuneSuperCleanUp(this);
          else
            throw new Exception(string.Concat("Сервер сморозил фигню в ячейке x: ", cell.X, " y: ", cell.Y));
        else if (((ushort)rune & 0b_0000_0000_0100_0000) == 0b_0000_0000_0100_0000) // бонус
          if (((ushort)rune & 0b_0000_0100_0100_0000) == 0b_0000_0100_0100_0000) // взрывной пламень
            newRune = new RuneBonusBomb(1, runeClass, this);
          else if (((ushort)rune & 0b_0000_0001_0100_0000) == 0b_0000_0001_0100_0000) // раздвоитель луча
            newRune = new RuneBonusLine(Axis.Vertical, runeClass, this);
          else if (((ushort)rune & 0b_0000_0010_0100_0000) == 0b_0000_0010_0100_0000) // рассеиватель магии
            newRune = new RuneBonusLine(Axis.Horizontal, runeClass, this);
          else
            throw new Exception(string.Concat("Сервер сморозил фигню в ячейке x: ", cell.X, " y: ", cell.Y));
        else if (((ushort)rune & 0x8000) == 0x8000) // wild
          newRune = CreateRune(HeroClass.All);
        else if ((ushort)rune != 0) // простая обычная("none")
          newRune = CreateRune(runeClass);
        if (newRune != null)
        {
          if (!cell.IsEmpty)
          {
            cell.Rune.Cell = null;
            cell.Rune = null;
          }
          SpawnRune(newRune, cell);
        }
      }
      ForEachCell(cell => { Events.Send(Match3.Events.Rune.Type.Fall, cell, cell); });
      Events.Send(Match3.Events.Avalanche.AvalancheEnd);
      Random.Seed = field.RandomSeed;
    }

    /// <summary>
    /// Sends DestroyInstance while the rune is still in the cell, then clears it.
    /// </summary>
    public void DestroyRunes()
    {
      if (cells == null)
        return;
      ForEachNotEmptyCell(cell =>
      {
        Events.Send(Match3.Events.Rune.Type.DestroyInstance, cell);
        SetRune(cell, null);
      });
    }

    /// <summary>
    /// CreateInstance is always sent, but Emergence only when asked; falls and conversions pass
    /// false.
    /// </summary>
    internal bool SpawnRune(Rune rune, Cell cell, bool emergenceEvent = true)
    {
      if (rune == null || cell == null)
        return false;
      SetRune(cell, rune);
      Events.Send(Match3.Events.Rune.Type.CreateInstance, cell);
      if (emergenceEvent)
        Events.Send(Match3.Events.Rune.Type.Emergence, cell);
      return true;
    }

    public Rune SpawnRune(HeroClass @class, Cell cell, bool emergenceEvent = true)
    {
      // A class of value 0 returns null without touching the cell.
      if ((int)@class == 0 || cell == null)
        return null;
      Rune rune = CreateRune(@class);
      return SpawnRune(rune, cell, emergenceEvent) ? rune : null;
    }

    private Rune CreateRune(HeroClass @class)
    {
      return @class == HeroClass.All ? (Rune)new RuneWild(this) : new RuneColored(@class, this);
    }

    /// <summary>
    /// If rune sits in another cell B, cell's old rune moves to B, which is a swap. If rune is new,
    /// the old rune is detached. With rune null, the old rune is detached and cell emptied.
    /// </summary>
    internal void SetRune(Cell cell, Rune rune)
    {
      if (cell != null && !cell.IsEmpty)
        cell.Rune.Cell = rune != null ? rune.Cell : null;
      if (rune != null && rune.Cell != null)
        rune.Cell.Rune = cell != null ? cell.Rune : null;
      if (cell != null)
        cell.Rune = rune;
      if (rune != null)
        rune.Cell = cell;
    }

    /// <summary>
    /// Returns on the first move found. A move is a super beside something it can activate with, or
    /// beside a bonus or super; a bonus beside a bonus or super; or a coloured rune whose swap up
    /// or right forms a line of three. Wild classes are set to All only for the trial and reset
    /// after it, and the trial swap is undone.
    /// </summary>
    internal bool CheckForMovementPossibility()
    {
      for (int i = 0; i < cells.Length; ++i)
      {
        Cell cell = cells[i];

        if (!cell.IsMovable)
          continue;

        if (cell.IsSuper)
          foreach (Cell c in cell.Adjacent)
            if (c != null && (cell.RuneAs<RuneSuper>().CanActivateWith(c.Rune) || c.IsBonus || c.IsSuper))
              return true;

        if (cell.IsBonus)
          foreach (Cell c in cell.Adjacent)
            if (c != null && (c.IsBonus || c.IsSuper))
              return true;

        if (cell.HasColor)
          foreach (Cell.AdjacentCell dir in ADJACENTS)
          {
            Cell c = cell.GetAdjacent(dir);

            if (c != null && c.IsMovable)
            {
              SwapRunes(cell, c);
              cell.SetWildClass(HeroClass.All); c.SetWildClass(HeroClass.All);
              bool result = CheckForBaseCombinations(cell) || CheckForBaseCombinations(c);
              cell.SetWildClass(HeroClass.None); c.SetWildClass(HeroClass.None);
              SwapRunes(cell, c);
              if (result)
                return true;
            }
          }
      }
      return false;
    }

    /// <summary>
    /// Replans with wilds forbidden and turns every wild into its planned colour. It then lifts all
    /// runes into a pool and refills the board by backtracking so no line of three forms. Rune
    /// instances are reused, so only in-place Fall events follow.
    /// </summary>
    internal void Shuffle()
    {
      generator.Generate(false, true);
      var pool = new RunesPool();
      var wilds = new List<Cell>(Width * Height);

      foreach (Cell cell in cells)
        if (cell != null && cell.IsWild)
          wilds.Add(cell);
      if (wilds.Count > 0)
        Convert(GetCell(Width / 2, Height / 2), wilds, false, cell => CreateRune(generator.Get(cell.X, cell.Y)));

      foreach (Cell cell in cells) // Собираем все руны в колоду
        if (cell != null && !cell.IsEmpty)
        {
          pool.Add(cell.Rune);
          SetRune(cell, null);
        }

      GenerateCellFromPool(0, 0, pool); // Заполняем поле рунами из колоды

      if (!CheckForMovementPossibility()) // Если ходов нет - увы и ах
        SwapRunes();

      Events.Send(Match3.Events.Avalanche.AvalancheStart);
      ForEachNotEmptyCell(cell => { Events.Send(Match3.Events.Rune.Type.Fall, cell, cell); });
      Events.Send(Match3.Events.Avalanche.AvalancheEnd);
    }

    /// <summary>
    /// Depth-first fill in row-major order, one recursion level per cell. A class is excluded here
    /// if it made a line or led to a dead end further on. Returns false when the pool has nothing
    /// allowed, which sends the caller to its next choice.
    /// </summary>
    private bool GenerateCellFromPool(int x, int y, RunesPool pool)
    {
      HeroClass exclude = HeroClass.None;
      Cell cell = cells[x + y * Width];

      // The next position in row-major order; y_next reaching Height marks the last cell.
      int x_next = x + 1 >= Width ? 0 : x + 1;
      int y_next = x + 1 >= Width ? y + 1 : y;

      while (true)
      {
        Rune rune = pool.Get(exclude, Random);

        if (rune == null)
          return false;

        SetRune(cell, rune);

        if (CheckForBaseCombinations(cell))
        {
          SetRune(cell, null);

          // Wild runes are never excluded, so they can be drawn again.
          if (rune.Class != HeroClass.All)
            exclude |= rune.Class;
        }
        else
        {
          pool.Remove(rune);

          bool result = y_next >= Height ? true : GenerateCellFromPool(x_next, y_next, pool);

          if (result)
            return true;

          SetRune(cell, null);

          if (rune.Class != HeroClass.All)
            exclude |= rune.Class;

          pool.Add(rune);
        }
      }
    }

    /// <summary>
    /// Brute-force repair. For each cell outside the last column, it tries swapping with every
    /// later cell in row-major order. It keeps the first swap where neither moved rune forms a line
    /// and a move exists; otherwise it undoes the swap.
    /// </summary>
    private void SwapRunes()
    {
      for (int y = 0, height = Height, width = Width; y < height; y++)
      {
        for (int x = 0, index_y = y * width; x < width - 1; x++)
        {
          Cell cell = cells[x + index_y];
          Rune rune = cell.Rune;

          int x_next = x < width - 1 ? x + 1 : 0;
          int y_next = x < width - 1 ? y : y + 1;

          for (int i = y_next; i < height; i++)
          {
            for (int j = i == y_next ? x_next : 0, index_i = i * width; j < width; j++)
            {
              Cell cell_next = cells[j + index_i];
              Rune rune_next = cell_next.Rune;

              SwapRunes(cell, cell_next);
#pragma warning disable 168
              if (rune == null || rune.Class == HeroClass.None || !CheckForBaseCombinations(cell_next))
              {
                if (rune_next == null || rune_next.Class == HeroClass.None || !CheckForBaseCombinations(cell))
                {
                  if (CheckForMovementPossibility())
                    return;
                }
              }
#pragma warning restore 168
              SwapRunes(cell, cell_next);
            }
          }
        }
      }
    }

    private int GetBaseCombinationLength(Cell cell, int dx, int dy, ref bool hasWild, out HeroClass @class)
    {
      int result = 0;
      int x = cell.X;
      int y = cell.Y;
      @class = cell.Class;

      do
      {
        x += dx;
        y += dy;

        if (x < 0 || x >= Width || y < 0 || y >= Height)
          return result;

        Cell nextCell = cells[x + y * Width];

        if (nextCell.IsEmpty || !@class.Intersects(nextCell.Class))
          return result;

        if (nextCell.IsWild)
        {
          if (hasWild)
            return result;
          hasWild = true;
        }

        @class &= nextCell.Class;
        result++;
      }
      while (true);
    }

    private int GetBaseCombinationLengthX(Cell cell)
    {
      var hasWild = cell.IsWild;
      HeroClass classLength1, classLength2;
      int length1 = GetBaseCombinationLength(cell, -1, 0, ref hasWild, out classLength1);
      int length2 = GetBaseCombinationLength(cell, 1, 0, ref hasWild, out classLength2);
      // If both sides settled on the same class, the run passes through the cell and the lengths
      // add. Otherwise only the longer side counts. Example: two on the left and one on the right
      // of one class give 3.
      return classLength1 == classLength2 ? length1 + length2 : (length1 > length2 ? length1 : length2);
    }

    private int GetBaseCombinationLengthY(Cell cell)
    {
      var hasWild = cell.IsWild;
      HeroClass classLength1, classLength2;
      int length1 = GetBaseCombinationLength(cell, 0, -1, ref hasWild, out classLength1);
      int length2 = GetBaseCombinationLength(cell, 0, 1, ref hasWild, out classLength2);
      return classLength1 == classLength2 ? length1 + length2 : (length1 > length2 ? length1 : length2);
    }

    public bool CheckForBaseCombinations(Cell cell)
    {
      // A length above 1 means a line of at least three, counting cell.
      return GetBaseCombinationLengthX(cell) > 1 || GetBaseCombinationLengthY(cell) > 1;
    }

    #endregion
  }
}
