/*
 * Flag helpers for HeroClass: subset and overlap tests, a conversion to int, and two text forms
 * that name each class by a color. Both text forms check the same cases in order: None and All,
 * then a single known class, then a mask holding every named class, and finally a listing of the
 * classes present.
 */
using System;
using System.Linq;
using Base;
using System.Text;

namespace Match3.Mechanics.Common {
  public static class HeroClassExt {

    public static bool Contains(this HeroClass @class, HeroClass another) {
      return (@class & another) == another;
    }

    /// <summary>
    /// True when the two masks share at least one bit.
    /// </summary>
    public static bool Intersects(this HeroClass @class, HeroClass another) {
      return (@class & another) != HeroClass.None;
    }

    /// <summary>
    /// Example: a mask of Warrior and Ranger gives yellow and green, joined by comma and space, in
    /// the order Enum.GetValues lists the classes.
    /// </summary>
    public static string ToFlagsString(this HeroClass @class) {
      switch (@class) {
          case HeroClass.None:
              return "none";
          case HeroClass.All:
              return "all";
      }
      string s = ClassToColor(@class);
      if (s != "unknown") return s;

      bool containsAll = true;
      // A mask holding every enum value other than None and All prints as all, even when it does
      // not equal HeroClass.All.
      foreach (HeroClass heroClass in Enum.GetValues(typeof(HeroClass))) {
          if (heroClass == HeroClass.All || heroClass == HeroClass.None)
              continue;
          if (!Contains(@class, heroClass)) {
              containsAll = false;
              break;
          }
      }
      if (containsAll) return "all";

      StringBuilder builder = new StringBuilder();
      foreach (HeroClass heroClass in Enum.GetValues(typeof(HeroClass))) {
          if (heroClass == HeroClass.All || heroClass == HeroClass.None)
              continue;
          if (Contains(@class, heroClass)) {
              if (builder.Length > 0) builder.Append(", ");
              builder.Append(ClassToColor(heroClass));
          }
      }
      return builder.ToString();
    }

    public static string ToShortString(this HeroClass @class) {
      switch (@class) {
          case HeroClass.None:
              return "none";
          case HeroClass.All:
              return "all";
      }
      string s = ClassToColor(@class);
      if (s != "unknown") return s;

      bool containsAll = true;
      foreach (HeroClass heroClass in Enum.GetValues(typeof(HeroClass))) {
          if (heroClass == HeroClass.All || heroClass == HeroClass.None)
              continue;
          if (!Contains(@class, heroClass)) {
              containsAll = false;
              break;
          }
      }
      if (containsAll) return "all";

      StringBuilder builder = new StringBuilder();
      foreach (HeroClass heroClass in Enum.GetValues(typeof(HeroClass))) {
          if (heroClass == HeroClass.All || heroClass == HeroClass.None)
              continue;
          if (Contains(@class, heroClass)) {
            // Keeps only the first letter of each color and uses no separator, so Berserk plus
            // Wizard yields r and b side by side.
            builder.Append(ClassToColor(heroClass).Substring(0, 1));
          }
      }
      return builder.ToString();
    }

    public static int ToInt(this HeroClass @class) {
      return (int) @class;
    }

    /// <summary>
    /// Returns unknown for any value that is not a single listed class, which is how both callers
    /// detect a combined mask.
    /// </summary>
    private static string ClassToColor(HeroClass @class) {
      switch (@class) {
      case HeroClass.None: return "none";
      case HeroClass.Warrior: return "yellow";
      case HeroClass.Berserk: return "red";
      case HeroClass.Ranger: return "green";
      case HeroClass.Thief: return "purple";
      case HeroClass.Wizard: return "blue";
      case HeroClass.All: return "all";
      default:
        return "unknown";
      }
    }
  }
}
