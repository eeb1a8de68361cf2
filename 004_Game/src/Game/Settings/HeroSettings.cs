/*
 * Holds one hero's settings as a RarityInfo: images with offsets, class, race, levels, costs,
 * formulas, abilities with unlock levels, faction, inventory types, products and an upgrade
 * target. Most members are private fields behind getters; BaseDefense instead evaluates the
 * defence formula on every read, and the two replica properties turn empty text into null.
 * UpgradeTo holds an id that HeroUpgrade.CanUpgrade resolves through HeroSettings.GetInstance.
 */
using Game.Common;

namespace Game.Settings
{
    using Local;

    /// <summary>
    /// Settings for player and bot(teammate) heroes with all parameters and abilities
    /// </summary>
    public sealed class HeroSettings : RarityInfo<HeroSettings>
    {
        /// <summary>
        /// Values start at 1, so the enum's zero default is not a named race; the field initializer
        /// below sets Human.
        /// </summary>
        public enum HeroRace
        {
            Human = 1,
            Gnome = 2,
        }

        private string startImageName;
        public string StartImageName { get { return this.startImageName; } }

        private string winImageName;
        public string WinImageName { get { return this.winImageName; } }

        private string loseImageName;
        public string LoseImageName { get { return this.loseImageName; } }

        private float imageLeftOffset = 50;
        public float ImageLeftOffset { get { return this.imageLeftOffset; } }

        private float imageRightOffset = 50;
        public float ImageRightOffset { get { return this.imageRightOffset; } }

        /// <summary>
        /// Uses the fully qualified Match3.Common.HeroClass; the hero class starts as Warrior,
        /// while ItemSettings starts its own class at All.
        /// </summary>
        private Match3.Common.HeroClass @class = Match3.Common.HeroClass.Warrior;
        public Match3.Common.HeroClass Class { get { return this.@class; } }

        private int baseLevel = 1;
        public int BaseLevel { get { return this.baseLevel; } }

        private int maxLevel = 100500;
        public int MaxLevel { get { return this.maxLevel; } }

        private int baseAttack = 1;
        public int BaseAttack { get { return this.baseAttack; } }

        public int BaseDefense
        {
            get
            {
                // Builds a new HeroProgress from this hero and asks FormulaManager for the defence
                // formula's value on each access, so nothing is cached and the result follows the
                // formula settings.
                var defence = FormulaManager.GetFormula(this.FormulaDefence,
                        new HeroProgress(this));
                return defence.ValueInt;
            }
        }

        private EarnType earnType = EarnType.SoftCurrency;
        public EarnType EarnType { get { return this.earnType; } }

        private int cost = 100500;
        public int Cost { get { return this.cost; } }

        private HeroRace race = HeroRace.Human;
        public HeroRace Race { get { return this.race; } }

        /// <summary>
        /// Null and empty both come back as null, so callers need only a null check.
        /// </summary>
        public string DefaultReplica1
        {
            get { return string.IsNullOrEmpty(this.defaultReplica1)? null: this.defaultReplica1; }
        }
        public string DefaultReplica2
        {
            get { return string.IsNullOrEmpty(this.defaultReplica2) ? null : this.defaultReplica2; }
        }

        private FormulaSettings formulaLevel;
        public FormulaSettings FormulaLevel { get { return this.formulaLevel; } }

        private FormulaSettings formulaAttack;
        public FormulaSettings FormulaAttack { get { return this.formulaAttack; } }

        private FormulaSettings formulaDefence;
        public FormulaSettings FormulaDefence { get { return this.formulaDefence; } }

        private FormulaSettings formulaMana;
        public FormulaSettings FormulaMana { get { return this.formulaMana; } }

        private Ability activeAbility;
        public Ability AbilityActive { get { return this.activeAbility; } }

        private int activeAbilityRequireLevel;
        public int ActiveAbilityRequireLevel { get { return this.activeAbilityRequireLevel; } }

        private Ability[] passiveAbilities;
        public Ability[] AbilityPassive { get { return this.passiveAbilities; } }

        private int[] passiveAbilityRequireLevel;
        public int[] PassiveAbilityRequireLevel { get { return this.passiveAbilityRequireLevel; } }

        private Fraction factions = Fraction.Imperian;
        public Fraction Factions { get { return this.factions; } }

        private ItemSettings.ItemType[] inventory;
        public ItemSettings.ItemType[] Inventory { get { return this.inventory; } }

        private string defaultReplica1;
        private string defaultReplica2;
        private string productId;
        public string ProductId { get { return this.productId; } }

        private int[] levelProducts;
        public int[] LevelProducts { get { return this.levelProducts; } }

        /// <summary>
        /// Heroes are buyable unless data sets this false.
        /// </summary>
        private bool isBuyable = true;
        public bool IsBuyable { get { return this.isBuyable; } }

        private int chanceInPortal;
        public int ChanceInPortal { get { return this.chanceInPortal; } }

        /// <summary>
        /// Read by HeroUpgrade.CanUpgrade, which looks up the hero with this id and counts an
        /// upgrade only when that lookup returns a different instance.
        /// </summary>
        private int upgradeTo;
        public int UpgradeTo { get { return this.upgradeTo; } }
    }
}
