/*
 * Holds the runes lifted off the board during a shuffle and hands them back at random. Classes the
 * caller excludes, and classes with no runes left, are skipped. runes holds the instances and
 * quantities counts them per class, and Add and Remove keep the two in step. Get only picks a
 * rune, so the caller removes it once it is placed.
 */
using System.Collections.Generic;
using Match3.Runes;
using Match3.Common;
using Dictionary = System.Collections.Generic.Dictionary<Match3.Common.HeroClass, int>;

namespace Match3.Field
{
  public sealed partial class Field
  {
    private sealed class RunesPool
    {
      private System.Array enumValues;
      /// <summary>
      /// Complement of every non-All class; Get compares against it to detect that every class is
      /// excluded.
      /// </summary>
      private HeroClass nothing;
      private List<Rune> runes = new List<Rune>();
      private Dictionary quantities = new Dictionary();

      public RunesPool()
      {
        enumValues = System.Enum.GetValues(typeof(HeroClass));
        foreach (HeroClass value in enumValues)
          if (value != HeroClass.All)
            nothing |= value;
        nothing = (HeroClass)~(int)nothing;
      }

      public void Add(Rune rune)
      {
        if (rune != null)
        {
          runes.Add(rune);
          if (quantities.ContainsKey(rune.Class))
            quantities[rune.Class]++;
          else
            quantities.Add(rune.Class, 1);
        }
      }

      /// <summary>
      /// The count drops only when the rune was actually in the list, so removing an absent rune
      /// changes nothing.
      /// </summary>
      public void Remove(Rune rune)
      {
        if (rune != null)
        {
          int index;
          if ((index = runes.IndexOf(rune)) > -1)
          {
            runes.RemoveAt(index);
            if (quantities.ContainsKey(rune.Class))
              quantities[rune.Class]--;
          }
        }
      }

      public Rune Get(HeroClass exclude, GameRandom gameRandom)
      {
        if (runes.Count < 1)
          return null;

        // Classes with no runes left are excluded as well, so the draw loop below never waits on a
        // class that cannot appear.
        foreach (HeroClass value in enumValues)
          if (value != HeroClass.All && !exclude.Contains(value))
            if (!quantities.ContainsKey(value) || quantities[value] < 1)
              exclude |= value;

        HeroClass allowed_get_classes = (HeroClass)~(int)exclude;

        // With every class excluded, a rune comes back only if runes of class None remain.
        if (allowed_get_classes == nothing && (!quantities.ContainsKey(HeroClass.None) || quantities[HeroClass.None] < 1))
          return null;

        Rune result;

        // Draws random runes from the whole list until one of an allowed class appears.
        while (true)
        {
          result = runes[gameRandom.Range(0, runes.Count)];

          if (allowed_get_classes.Contains(result.Class))
            return result;
        }
      }
    }
  }
}
