/*
 * Converts hero classes between the network protocol enum and the game enum by matching member
 * names case-insensitively, falling back to a fixed default when no match exists, and builds short
 * debug labels for protocol runes.
 */
using Elsarex.Net.Protocol;
using System;

namespace Match3.Mechanics.Common
{
    public static class ProtocolUtil
    {
        public static HeroClass ToGameHeroClass(this Elsarex.Net.Protocol.HeroClass @class)
        {
            try
            {
                // Parsing goes through the name string, so the two enums only need matching names,
                // not matching numeric values.
                return (HeroClass)Enum.Parse(typeof(HeroClass), @class.ToString(), true);
            }
            catch (Exception) { }
            // Any parse failure, such as a name missing from the game enum, yields None.
            return global::Match3.Mechanics.Common.HeroClass.None;
        }

        public static Elsarex.Net.Protocol.HeroClass ToProtocolHeroClass(this HeroClass @class)
        {
            try
            {
                // IsDefined rejects values that aren't a single declared member, such as combined
                // flags, so those fall through to Paladin.
                if (Enum.IsDefined(typeof(HeroClass), @class))
                    return (Elsarex.Net.Protocol.HeroClass)Enum.Parse(typeof(Elsarex.Net.Protocol.HeroClass), @class.ToString(), true);
            }
            catch (Exception) { }
            return Elsarex.Net.Protocol.HeroClass.Paladin;
        }

        public static string ToFormattedString(this Elsarex.Net.Protocol.Rune rune)
        {
            if (rune == null)
                return "null";

            switch (rune.type)
            {
                case Elsarex.Net.Protocol.RuneType.NORMAL: return "Colored (" + rune.color.ToGameHeroClass().ToFlagsString() + ")";
                case Elsarex.Net.Protocol.RuneType.WILD: return "Wild (" + rune.color.ToGameHeroClass().ToFlagsString() + ")";
                case Elsarex.Net.Protocol.RuneType.BONUS_DIAGONAL_VERTICAL:
                case Elsarex.Net.Protocol.RuneType.BONUS_DIAGONAL_HORIZONTAL: return "Line (" + rune.color.ToGameHeroClass().ToFlagsString() + ")";
                case Elsarex.Net.Protocol.RuneType.SUPER: return "Line (" + rune.color.ToGameHeroClass().ToFlagsString() + ")";
                case Elsarex.Net.Protocol.RuneType.MIXTURE: return "CleanUp";
                default: return rune.type.ToString() + " (" + rune.color.ToGameHeroClass().ToFlagsString() + ")";
            }
        }
    }
}
