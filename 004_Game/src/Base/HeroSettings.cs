/*
 * Loaded hero record that adds hero-specific fields to the rarity, name, description and image
 * that it inherits. These cover class, race and faction, three named images with left and right
 * offsets, a level range, base attack, defence and mana, and formula records for each of these
 * stats. It also holds an active ability and passive abilities with their required levels, a
 * price, an item-type inventory, two default replicas, and IAP product data. The loader fills only
 * the keys that are present, so the shown initializers are the values used when a key is missing.
 */
namespace Base
{
    using Match3.Mechanics.Common;

    /// <summary>Описание героя</summary>
    public sealed class HeroSettings : RarityInfo<HeroSettings>
    {
        /// <summary>
        /// Human is 1 and Gnome is 2. String values are parsed by name without regard to case, and
        /// numeric values go through integer parsing.
        /// </summary>
        public enum HeroRace
        {
            Human = 1,
            Gnome,
        }

        /// <summary>
        /// The verbatim identifier gives the field the reflected name "class", which is the key the
        /// loader looks for. For HeroClass strings, the loader also rewrites color words, so
        /// "yellow" becomes "warrior".
        /// </summary>
        private HeroClass @class = HeroClass.Warrior;
        
        // image
        private string startImageName;
        /// <summary>
        /// Like startImageName and loseImageName, this stays null when the data omits it.
        /// </summary>
        private string winImageName;
        private string loseImageName;
        /// <summary>
        /// Both offsets default to 50 when not given.
        /// </summary>
        private float imageLeftOffset = 50;
        private float imageRightOffset = 50;

        // levelup
        private int baseLevel = 1;
        /// <summary>
        /// Defaults to 100500 when the data gives no cap.
        /// </summary>
        private int maxLevel = 100500;

        // formulas
        private FormulaSettings formulaLevel = null; // Base формула расчета levelup
        /// <summary>
        /// The formula fields stay null unless the data sets them; a numeric value is resolved to
        /// the record with that id after all assets load.
        /// </summary>
        private FormulaSettings formulaAttack = null; // Base формула расчета атаки
        private FormulaSettings formulaDefence = null; // Base формула расчета защиты
        private FormulaSettings formulaMana = null; // Base формула расчета скорости заполнения маны

        private int baseAttack = 1; // Базовая атака
        private int baseDefense = 1; // Базовая защита

        private int baseMana = 1; // Базовая скорость заполнения маны

        /// <summary>
        /// Ability fields stay null when absent; the required level for the active ability defaults
        /// to 0.
        /// </summary>
        private Ability activeAbility = null; // Активная роль
        private int activeAbilityRequireLevel = 0;
        private Ability[] passiveAbilities = null; // Пассивные роли
        /// <summary>
        /// Read as its own array, and stays null when the data omits it.
        /// </summary>
        private int[] passiveAbilityRequireLevel = null;

        /// <summary>
        /// The price defaults to 100500 in soft currency.
        /// </summary>
        private EarnType earnType = EarnType.SoftCurrency;
        private int cost = 100500;
        private HeroRace race = HeroRace.Human;
        private Fraction factions = Fraction.Imperian;

        /// <summary>
        /// Item types are enum values, so they are parsed from names or numbers rather than
        /// resolved as references; the array stays null when absent.
        /// </summary>
        private ItemSettings.ItemType[] inventory;

        /// <summary>
        /// Null or empty replicas are both exposed as null by the getters below.
        /// </summary>
        private string defaultReplica1;
        private string defaultReplica2;

        //для IAP-героев
        private string productId;
        /// <summary>
        /// Used with productId for heroes bought through IAP; stays null when absent.
        /// </summary>
        private int[] levelProducts;

        /// <summary>
        /// Maps both null and empty to null, so callers only need a null check.
        /// </summary>
        public string DefaultReplica1 { get { return !string.IsNullOrEmpty(this.defaultReplica1) ? this.defaultReplica1 : null; } }
        public string DefaultReplica2 { get { return !string.IsNullOrEmpty(this.defaultReplica2) ? this.defaultReplica2 : null; } }
        public string StartImageName { get { return startImageName; } }
        public string WinImageName { get { return winImageName; } }
        public string LoseImageName { get { return loseImageName; } }
        public float ImageLeftOffset { get { return imageLeftOffset; } }
        public float ImageRightOffset { get { return imageRightOffset; } }
        public HeroClass Class { get { return @class; } }
        public int BaseLevel { get { return baseLevel; } }
        public int MaxLevel { get { return maxLevel; } }
        public int BaseAttack { get { return baseAttack; } }
        public int BaseDefense { get { return baseDefense; } }
        public int BaseMana { get { return baseMana; } }
        public EarnType EarnType { get { return earnType; } }
        public int Cost { get { return cost; } }

        public HeroRace Race { get { return race; } }

        public FormulaSettings FormulaLevel { get { return formulaLevel; } }
        public FormulaSettings FormulaAttack { get { return formulaAttack; } }
        public FormulaSettings FormulaDefence { get { return formulaDefence; } }
        public FormulaSettings FormulaMana { get { return formulaMana; } }

        public Ability AbilityActive { get { return activeAbility; } }
        public int ActiveAbilityRequireLevel { get { return activeAbilityRequireLevel; } }
        public Ability[] AbilityPassive { get { return passiveAbilities; } }
        public int[] PassiveAbilityRequireLevel { get { return passiveAbilityRequireLevel; } }

        public Fraction Factions { get { return factions; } }
        public ItemSettings.ItemType[] Inventory { get { return inventory; } }
        public string ProductId { get { return productId; } }
        public int[] LevelProducts { get { return levelProducts; } }
    }
}
