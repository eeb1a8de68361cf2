/*
 * Defines integer ranges and per-item settings. Range draws a random value from min and max, and
 * RangeWithKey adds a string key. ItemSettings bundles the type, price, reforge and sale rules,
 * level and class limits, a value range and effects for one item record.
 */
using Match3.Mechanics.Common;
using System;
using Match3;

namespace Base
{
    /// <summary>
    /// Fields are public and mutable; the protected parameterless constructor leaves min at 0 and
    /// max at 1.
    /// </summary>
    public class Range
    {
        public int min = 0;
        public int max = 1;

        protected Range()
        { }

        public Range(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        public int Random
        {
            // When max <= min the result is min and the random helper is not called, so Range(5,5)
            // and Range(7,3) both give their min. Otherwise Match3.Random.Range(min, max) decides.
            get { return max <= min ? min : Match3.Random.Range(min, max); }
        }
    }

    public class RangeWithKey : Range
    {
        public string key = null;

        protected RangeWithKey()
        { }

        public RangeWithKey(string key, int min, int max) : base(min, max)
        {
            this.key = key;
        }
    }

    [Serializable]
    public sealed class ItemSettings : RarityInfo<ItemSettings>
    {
        /// <summary>
        /// Values are distinct powers of two, with None as 0.
        /// </summary>
        public enum ItemType
        {
            None    = 0,
            Weapon  = 1,
            Armor   = 2,
            Special = 4,
            Soul    = 8
        }

        private ItemType type = ItemType.Armor;
        private EarnType earnType = EarnType.SoftCurrency;
        private int cost = 100500;
        private bool isReforgable = false;
        private int costOfReforge = 100500;
        /// <summary>
        /// costOfSale and itemValue start as Range(0,1), so both are non-null from construction.
        /// </summary>
        private Range costOfSale = new Range(0, 1);
        private bool binding = false;
        private int minLvl = 1;
        private HeroClass @class = HeroClass.All;
        private Range itemValue = new Range(0, 1);
        private Effect[] effects;

        public ItemType Type { get { return type; } }
        public EarnType EarnType { get { return earnType; } }
        public int Cost { get { return cost; } }
        /// <summary>
        /// Soul items never report as reforgable, whatever isReforgable holds: isReforgable true
        /// with type Soul returns false.
        /// </summary>
        public bool IsReforgable { get { return isReforgable && type != ItemType.Soul; } }
        public int CostOfReforge { get { return costOfReforge; } }
        public Range CostOfSaleRange { get { return costOfSale; } }
        public bool Binding { get { return binding; } }
        public int MinLvl { get { return minLvl; } }
        public HeroClass Class { get { return @class; } }
        public Range ItemValue { get { return itemValue; } }
        public Effect[] Effects { get { return effects; } }
    }

}
