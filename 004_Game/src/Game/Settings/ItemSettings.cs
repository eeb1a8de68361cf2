/*
 * Holds one item's settings as a RarityInfo: type, currency, costs, reforge and sale rules,
 * binding, minimum level, hero class, a value range and its effects. The only computed member is
 * IsReforgable, which combines the stored flag with the item type.
 */
using Game.Common;
using UnityEngine;

namespace Game.Settings
{
    using Match3.Common;

    /// <summary>
    /// Settings for items with allparameters and effects
    /// </summary>
    public sealed class ItemSettings : RarityInfo<ItemSettings>
    {
        public enum ItemType
        {
            None = 0,
            /// <summary>
            /// Members are distinct powers of two, with None as zero.
            /// </summary>
            Weapon = 1 << 0,
            Armor = 1 << 1,
            Special = 1 << 2,
            Soul = 1 << 3,
        }

        public enum ItemCurrency
        {
            Gold,
            Diamond
        }

        private ItemType type = ItemType.Armor;
        public ItemType Type { get { return this.type; } }

        private ItemCurrency currencyType;
        public ItemCurrency CurrencyType { get { return this.currencyType; } }

        private EarnType earnType = EarnType.SoftCurrency;
        public EarnType EarnType { get { return this.earnType; } }

        private int cost = 100500;
        public int Cost { get { return this.cost; } }

        private bool isReforgable;
        /// <summary>
        /// Soul items are never reforgable, whatever isReforgable holds.
        /// </summary>
        public bool IsReforgable { get { return this.isReforgable && this.type != ItemType.Soul; } }

        private int costOfReforge = 100500;
        public int CostOfReforge { get { return this.costOfReforge; } }

        /// <summary>
        /// Sale cost and item value each start as a fresh Range(0, 1), so neither is null by
        /// default.
        /// </summary>
        private Range costOfSale = new Range(0, 1);
        public Range CostOfSaleRange { get { return this.costOfSale; } }

        private bool binding;
        public bool Binding { get { return this.binding; } }

        private int minLvl = 1;
        public int MinLvl { get { return this.minLvl; } }

        private Match3.Common.HeroClass @class = Match3.Common.HeroClass.All;
        public Match3.Common.HeroClass Class { get { return this.@class; } }

        private Range itemValue = new Range(0, 1);
        public Range ItemValue { get { return this.itemValue; } }

        private Effect[] effects;
        public Effect[] Effects { get { return this.effects; } }

    }
}
