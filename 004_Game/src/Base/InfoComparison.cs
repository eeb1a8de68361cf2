/*
 * Declares the concrete comparisons, each fixing the type argument of Comparison<Type>. They use
 * int for counts and energy, bool for flags, HeroClass, and two nested enums for combo kind and
 * player side. Several only subclass ComparisonInt or ComparisonBool and add no members. The rune
 * and handmade variants add a hero class selector that Compare itself never reads.
 */
using System;
using Match3;
using Match3.Mechanics.Common;
using Match3.Scripting;
using Rule = Match3.Domain;
using Match3.Domain;

namespace Base
{
    public class ComparisonAbilityActivations : ComparisonInt
    {
    }

    public class ComparisonBool : Comparison<bool>
    {
    }

    public class ComparisonClass : Comparison<HeroClass>
    {
    }

    public class ComparisonClassInSquad : ComparisonBool
    {
    }

    public class ComparisonComboType : Comparison<ComparisonComboType.ComboType>
    {
        /// <summary>
        /// Nested inside the class it parameterises, so values are written
        /// ComparisonComboType.ComboType.Line, and Compare requires exactly this enum type.
        /// </summary>
        public enum ComboType
        {
            Match3,
            Line,
            Bomb,
            Super
        }
    }

    public class ComparisonEnergy : ComparisonInt
    {
    }

    public class ComparisonEnergyFull : ComparisonBool
    {
    }

    public class ComparisonHandmadeCombo : ComparisonBool
    {
        private HeroClass @class;

        public HeroClass Class
        {
            get { return @class; }
        }
    }

    public class ComparisonHero : ComparisonBool
    {
    }

    public class ComparisonHeroInSquad : ComparisonBool
    {
    }

    public class ComparisonInt : Comparison<int>
    {
    }
    
    public class ComparisonIsAbilityDoesDamage : ComparisonBool
    {
    }

    public class ComparisonPlayer : Comparison<ComparisonPlayer.Player>
    {
        /// <summary>
        /// No member is 0, so a reference left at its default matches neither Owner nor Enemy under
        /// Equals.
        /// </summary>
        public enum Player
        {
            Owner = 1,
            Enemy = 2,
        }
    }

    public class ComparisonRunesInCombo : ComparisonInt
    {
        private HeroClass rune;

        public HeroClass Class
        {
            get { return rune; }
        }
    }

    public class ComparisonRunesOnField : ComparisonInt
    {
        private HeroClass rune;

        public HeroClass Class
        {
            get { return rune; }
        }
    }
}
