/*
 * Plans a grid of hero classes for the field. Each empty slot gets a weighted random class that
 * does not complete a line of three with slots already planned. SetChances loads the weights, and
 * Generate fills empty slots row by row; when every drawable class would make a line, it
 * backtracks two slots. AllowOnlyMatch3 then rerolls slots where a swap with a neighbour would
 * make a longer match. Fill copies the live field in so that only its gaps get planned, and Get
 * hands the planned classes back to Field.
 */
using System;
using System.Collections.Generic;
using Match3.Common;

namespace Match3.Field
{
  public sealed partial class Field
  {
    /// <summary>
    /// Built in the Field constructor with the field's size and its GameRandom, so planning and
    /// play draw from the same random source.
    /// </summary>
    private readonly Generator generator;

    private sealed class Generator
    {
      /// <summary>
      /// Row-major planning buffer indexed x + y * w; None marks a slot that Generate still has to
      /// fill.
      /// </summary>
      private readonly int w, h;
      private readonly GameRandom rnd;
      private readonly HeroClass[] cells;
      /// <summary>
      /// Weighted draw table keyed by class, filled only through SetChances.
      /// </summary>
      private readonly RandomChances<HeroClass> classTable = new RandomChances<HeroClass>();
      /// <summary>
      /// Union of the non-All classes that currently have a positive weight; Generate uses it to
      /// know when every drawable class has been tried.
      /// </summary>
      private HeroClass tableClasses = HeroClass.None;

      internal Generator(int width, int height, GameRandom random)
      {
        w = width;
        h = height;
        rnd = random;
        cells = new HeroClass[w * h];
        Reset();
      }

      /// <summary>
      /// AddOrChange takes the weight first and the class second. A positive weight adds the class
      /// to tableClasses, and a zero or negative weight removes it. All is weighted in the table
      /// but kept out of tableClasses, because Generate accepts wild draws without a line check.
      /// </summary>
      internal void SetChances(IEnumerable<KeyValuePair<HeroClass, int>> runeChances)
      {
        foreach (var pair in runeChances)
        {
          classTable.AddOrChange(pair.Value, pair.Key);
          if (pair.Key != HeroClass.All)
            tableClasses = pair.Value > 0 ? tableClasses | pair.Key : tableClasses & ~pair.Key;
        }
      }

      internal void Reset()
      {
        for (int i = 0, length = cells.Length; i < length; i++)
          cells[i] = HeroClass.None;
      }

      /// <summary>
      /// Copies the live field's classes slot by slot, so a following Generate(…, false) keeps
      /// existing runes and plans only the empty slots. A null field leaves the buffer as it was.
      /// </summary>
      internal void Fill(Field field)
      {
        if (field != null)
          for (int i = 0, length = cells.Length; i < length; i++)
            cells[i] = field.GetCell(i).Class;
      }

      /// <summary>
      /// allowWild false rejects All draws, as Shuffle needs. resetCurrent false keeps whatever
      /// Fill copied in.
      /// </summary>
      internal void Generate(bool allowWild = true, bool resetCurrent = true)
      {
        if (resetCurrent)
          Reset();

        // Drawable colour classes; once all of them have been tried on one slot, the slot cannot
        // be filled as its neighbours stand.
        HeroClass allClasses = All & tableClasses;

        for (int y = 0; y < h; y++)
          for (int x = 0; x < w; x++)
            if (cells[x + y * w] == HeroClass.None)
            {
              HeroClass cell = HeroClass.None, wasGenerated = HeroClass.None;

              while (wasGenerated != allClasses)
              {
                while ((cell = classTable.GetElement(rnd)) == HeroClass.None || (!allowWild && cell == HeroClass.All) || wasGenerated.Contains(cell)) ;

                // A wild is placed without the line check. Any other class that would complete a
                // line is recorded as tried and the loop draws again.
                if (cell != HeroClass.All && CheckForCombinations(x, y, cell))
                {
                  wasGenerated = wasGenerated | cell;

                  if (wasGenerated == allClasses)
                  {
                    cells[x + y * w] = HeroClass.None;
                    if (--x < 0) { x = w - 1; if (--y < 0) { y = 0; x = 0; } }
                    cells[x + y * w] = HeroClass.None;
                    if (--x < 0) { x = w - 1; if (--y < 0) { y = 0; x = 0; } }
                    cell = cells[x + y * w];
                  }
                }
                else
                  break;
              }
              // Stores the accepted draw, or after a backtrack restores the slot two back.
              cells[x + y * w] = cell;
            }
      }

      /// <summary>
      /// For each slot, first collects the classes that would already form a line there. It then
      /// simulates a swap with each of the four neighbours, and CheckForSuperCombo rerolls the
      /// slot's class if that swap would form a run of four or more, or two crossing runs of three.
      /// </summary>
      internal void AllowOnlyMatch3()
      {
        HeroClass[] all_classes = (HeroClass[])Enum.GetValues(typeof(HeroClass));
        HeroClass[] need_check_classes = new HeroClass[all_classes.Length - 2];
        HeroClass check_all_classes = HeroClass.None;
        for (int i = 0, j = 0, length = all_classes.Length; i < length; i++)
          switch (all_classes[i])
          {
            case HeroClass.None:
            case HeroClass.All:
              break;
            default:
              need_check_classes[j++] = all_classes[i];
              check_all_classes |= all_classes[i];
              break;
          }

        for (int y = 0; y < h; y++)
          for (int x = 0; x < w; x++)
          {
            HeroClass cant_generate = HeroClass.None;

            foreach (HeroClass c in need_check_classes)
              if (CheckForCombinations(x, y, c))
                cant_generate |= c;
            // Each direction's returned set feeds the next one, so classes rejected by an earlier
            // swap stay excluded. The last result is not kept because no direction follows it.
            cant_generate |= CheckForSuperCombo(x, y, -1, 0, cant_generate, check_all_classes);
            cant_generate |= CheckForSuperCombo(x, y, +1, 0, cant_generate, check_all_classes);
            cant_generate |= CheckForSuperCombo(x, y, 0, -1, cant_generate, check_all_classes);
            CheckForSuperCombo(x, y, 0, +1, cant_generate, check_all_classes);
          }
      }

      /// <summary>
      /// Only the combined index is bounds-checked, so callers must pass coordinates inside the
      /// grid.
      /// </summary>
      internal HeroClass Get(int x, int y)
      {
        int index = x + y * w;
        return index > -1 && index < cells.Length ? cells[index] : HeroClass.None;
      }

      /// <summary>
      /// Union of every HeroClass value except None and All, recomputed from Enum.GetValues on each
      /// read.
      /// </summary>
      private HeroClass All
      {
        get
        {
          HeroClass result = HeroClass.None;
          var enumValues = Enum.GetValues(typeof(HeroClass));
          foreach (HeroClass value in enumValues)
            switch (value)
            {
              case HeroClass.None:
              case HeroClass.All:
                break;
              default:
                result |= value;
                break;
            }
          return result;
        }
      }

      private int GetComboLength(int x, int y, int dx, int dy, HeroClass @class)
      {
        int result = 0;

        do
        {
          x += dx;
          y += dy;

          if (x < 0 || x >= w || y < 0 || y >= h)
            break;

          HeroClass cell = cells[x + y * w];

          if (cell == HeroClass.None || @class != cell)
            break;

          result++;
        }
        while (true);
        return result;
      }

      private int GetComboLengthX(int x, int y, HeroClass @class)
      {
        return GetComboLength(x, y, -1, 0, @class) + GetComboLength(x, y, 1, 0, @class);
      }

      private int GetComboLengthY(int x, int y, HeroClass @class)
      {
        return GetComboLength(x, y, 0, -1, @class) + GetComboLength(x, y, 0, 1, @class);
      }

      private bool CheckForCombinations(int x, int y, HeroClass @class)
      {
        // True when @class at (x, y) would sit in a run of three or more. Example: one matching
        // slot on the left and one on the right give 1 + 1 = 2 > 1.
        return GetComboLengthX(x, y, @class) > 1 || GetComboLengthY(x, y, @class) > 1;
      }

      /// <summary>
      /// Swaps slot (x, y) with the neighbour at (x+dx, y+dy) in the buffer and measures the moved
      /// class at its new position. If the swap would give a straight run of four or more, or a run
      /// of three crossing a run of three, the class is rerolled outside exclusion. Returning
      /// exclusion lets the caller chain directions. When no class would be left, the swap is
      /// undone and the slot keeps its class.
      /// </summary>
      private HeroClass CheckForSuperCombo(int x, int y, int dx, int dy, HeroClass exclusion, HeroClass all)
      {
        if (exclusion != all && x + dx > -1 && x + dx < w && y + dy > -1 && y + dy < h)
        {
          int swap_x = x + dx;
          int swap_y = y + dy;
          int index_a = x + y * w;
          int index_b = swap_x + swap_y * w;
          HeroClass temp;
          temp = cells[index_a];
          cells[index_a] = cells[index_b];
          cells[index_b] = temp;

          // Counts the moved class plus matches at 2, 3 and 4 steps along the swap direction, past
          // the neighbour. Example: a slot at x 0 swapping right checks x 2, 3 and 4, and three
          // matches give 4.
          int linear_generation = 1;
          for (int k = 2; k < 5; k++)
          {
            int temp_x = x + dx * k;

            if (temp_x < 0 || temp_x >= w)
              break;

            int temp_y = y + dy * k;

            if (temp_y < 0 || temp_y >= h)
              break;

            if (cells[temp_x + temp_y * w].Intersects(cells[index_b]))
              linear_generation++;
            else
              break;
          }

          if (linear_generation > 3)
          {
            exclusion |= cells[index_b];
            if (exclusion == all)
            {
              temp = cells[index_a];
              cells[index_a] = cells[index_b];
              cells[index_b] = temp;
              return exclusion;
            }

            // While swapped, index_b holds the slot's own class, so this reroll is what the final
            // swap writes back into (x, y).
            do
            {
              cells[index_b] = classTable.GetElement(rnd);
            } while (cells[index_b] == HeroClass.None || cells[index_b] == HeroClass.All || exclusion.Contains(cells[index_b]));
          }

          // n keeps the straight count for the crossing test, set to 0 when that count already
          // caused a reroll. Both perpendicular sides add into p.
          int linear_generation_n = linear_generation > 3 ? 0 : linear_generation, linear_generation_p = 1;
          // Taking absolute values turns the swap axis into its perpendicular: for dx ±1 the scan
          // moves in y, and for dy ±1 it moves in x.
          dx = Math.Abs(dx);
          dy = Math.Abs(dy);
          bool scanning_p = true, scanning_n = true;
          for (int k = 1; k < 4; k++)
          {
            if (scanning_p)
            {
              int temp_x = swap_x + dy * k;

              if (temp_x > -1 && temp_x < w)
              {
                int temp_y = swap_y + dx * k;

                if (temp_y > -1 && temp_y < h)
                  if (cells[temp_x + temp_y * w].Intersects(cells[index_b]))
                    linear_generation_p++;
                  else
                    scanning_p = false;
                else
                  scanning_p = false;
              }
              else
                scanning_p = false;
            }

            if (scanning_n)
            {
              int temp_x = swap_x - dy * k;

              if (temp_x > -1 && temp_x < w)
              {
                int temp_y = swap_y - dx * k;

                if (temp_y > -1 && temp_y < h)
                  if (cells[temp_x + temp_y * w].Intersects(cells[index_b]))
                    linear_generation_p++;
                  else
                    scanning_n = false;
                else
                  scanning_n = false;
              }
              else
                scanning_n = false;
            }

            if (!scanning_p && !scanning_n)
              break;
          }

          // p > 3 is a perpendicular run of four. p == 3 with n > 2 is a run of three across and a
          // run of three along the swap that share the neighbour position.
          if (linear_generation_p > 3 || (linear_generation_p == 3 && linear_generation_n > 2))
          {
            exclusion |= cells[index_b];
            if (exclusion == all)
            {
              temp = cells[index_a];
              cells[index_a] = cells[index_b];
              cells[index_b] = temp;
              return exclusion;
            }

            do
            {
              cells[index_b] = classTable.GetElement(rnd);
            } while (cells[index_b] == HeroClass.None || cells[index_b] == HeroClass.All || exclusion.Contains(cells[index_b]));
          }

          // Restores the buffer: the slot receives its rerolled class, if any, and the neighbour
          // gets its own class back.
          temp = cells[index_a];
          cells[index_a] = cells[index_b];
          cells[index_b] = temp;
        }

        return exclusion;
      }
    }
  }
}
