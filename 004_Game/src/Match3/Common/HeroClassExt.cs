/*
 * Flag helpers for HeroClass: bit tests and conversion to readable strings. A single class maps to
 * its color name, and None maps to "none". All, or any combination covering every single class,
 * maps to "all". Other combinations list their classes' colors, either comma-joined or as first
 * letters. A result of "unknown" from ClassToColor is the signal that a value is not a single
 * named class.
 */
using System;
using System.Text;

namespace Match3.Common
{
    public static class HeroClassExt
    {
        public static bool Contains(this HeroClass @class, HeroClass another)
        {
            return (@class & another) == another;
        }

        /// <summary>
        /// True when the two values share at least one bit.
        /// </summary>
        public static bool Intersects(this HeroClass @class, HeroClass another)
        {
            return (@class & another) != 0;
        }

        public static string ToFlagsString(this HeroClass @class)
        {
            switch (@class)
            {
                case HeroClass.All: return "all";
                case HeroClass.None: return "none";
            }
            // A single class resolves straight to its color; "unknown" means a combination.
            string result = ClassToColor(@class);
            if (result != "unknown")
            {
                return result;
            }
            // A combination holding every individual class prints as "all" even when it is not the
            // All value itself.
            bool containsAll = true;
            foreach (HeroClass value in Enum.GetValues(typeof(HeroClass)))
            {
                if (value == HeroClass.None || value == HeroClass.All)
                {
                    continue;
                }
                if (!@class.Contains(value))
                {
                    containsAll = false;
                    break;
                }
            }
            if (containsAll)
            {
                return "all";
            }
            StringBuilder sb = new StringBuilder();
            // Colors come out in Enum.GetValues order, which sorts by value, with None and All
            // skipped.
            foreach (HeroClass value in Enum.GetValues(typeof(HeroClass)))
            {
                if (value == HeroClass.None || value == HeroClass.All)
                {
                    continue;
                }
                if (@class.Contains(value))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(ClassToColor(value));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same resolution as ToFlagsString, except that combinations become the first letter of
        /// each color with no separator. Warrior|Wizard gives "y" and "b" joined in value order.
        /// </summary>
        public static string ToShortString(this HeroClass @class)
        {
            switch (@class)
            {
                case HeroClass.All: return "all";
                case HeroClass.None: return "none";
            }
            string result = ClassToColor(@class);
            if (result != "unknown")
            {
                return result;
            }
            bool containsAll = true;
            foreach (HeroClass value in Enum.GetValues(typeof(HeroClass)))
            {
                if (value == HeroClass.None || value == HeroClass.All)
                {
                    continue;
                }
                if (!@class.Contains(value))
                {
                    containsAll = false;
                    break;
                }
            }
            if (containsAll)
            {
                return "all";
            }
            StringBuilder sb = new StringBuilder();
            foreach (HeroClass value in Enum.GetValues(typeof(HeroClass)))
            {
                switch (value)
                {
                    case HeroClass.All: continue;
                    case HeroClass.None: continue;
                    default:
                        if (@class.Contains(value))
                        {
                            sb.Append(ClassToColor(value).Substring(0, 1));
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        public static int ToInt(this HeroClass @class)
        {
            return (int)@class;
        }

        /// <summary>
        /// Maps exactly one named value to its color; every other value gives "unknown".
        /// </summary>
        private static string ClassToColor(HeroClass @class)
        {
            switch (@class)
            {
                case HeroClass.None: return "none";
                case HeroClass.Warrior: return "yellow";
                case HeroClass.Berserk: return "red";
                case HeroClass.Ranger: return "green";
                case HeroClass.Thief: return "purple";
                case HeroClass.Wizard: return "blue";
                case HeroClass.All: return "all";
                default: return "unknown";
            }
        }
    }
}
