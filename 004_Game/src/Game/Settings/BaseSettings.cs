/*
 * Declares effect settings types that derive from Effect, each tagged with a ClassByType string
 * key. Their state sits in private fields exposed only through getters, so values come from
 * initializers or from whatever fills those fields. Each type overrides ValueFormula to expose the
 * FormulaSettings behind its main number, or null when it has none, as for blocking mana, block
 * and cleansing. ModifyAddManaForRunesEffect also overrides ModifyValue to force the sign of a
 * value.
 */
namespace Game.Settings
{
    using Local;
    using Match3.Common;

    [ClassByType("ADD_CONST_MANA")]
    public class AddConstManaEffect : Effect
    {
        private FormulaSettings mana;
        private EffectTarget target;
        /// <summary>
        /// Defaults to HeroClass.All rather than the enum's zero value; mana and target have no
        /// initializer.
        /// </summary>
        private HeroClass color = HeroClass.All;

        public FormulaSettings Mana
        {
            get { return this.mana; }
        }

        public EffectTarget Target
        {
            get { return this.target; }
        }

        public HeroClass Color
        {
            get { return this.color; }
        }

        /// <summary>
        /// The mana formula is both the Mana property and the value formula, so the two always
        /// return the same object.
        /// </summary>
        public override FormulaSettings ValueFormula
        {
            get { return this.mana; }
        }
    }

    [ClassByType("BLOCK_MANA_RECEIVING")]
    public class BlockManaReceivingEffect : Effect
    {
        public override FormulaSettings ValueFormula
        {
            get { return null; }
        }
    }

    [ClassByType("MODIFY_ADD_MANA_FOR_RUNES")]
    public class ModifyAddManaForRunesEffect : Effect
    {
        private FormulaSettings mana;
        private HeroClass runesColor = HeroClass.All;
        /// <summary>
        /// Unlike AddConstManaEffect, the target here starts as Any_Squad instead of the enum
        /// default.
        /// </summary>
        private EffectTarget target = EffectTarget.Any_Squad;
        private bool isNegative;
        private bool isPercents;

        public FormulaSettings Mana
        {
            get { return this.mana; }
        }

        public HeroClass RunesColor
        {
            get { return this.runesColor; }
        }

        public EffectTarget Target
        {
            get { return this.target; }
        }

        public bool IsNegative
        {
            get { return this.isNegative; }
        }

        public bool IsPercents
        {
            get { return this.isPercents; }
        }

        public override FormulaSettings ValueFormula
        {
            get { return this.mana; }
        }

        /// <summary>
        /// Keeps the magnitude and takes the sign from IsNegative: with value 7 or -7, IsNegative
        /// true gives -7 and false gives 7. IsPercents plays no part here.
        /// </summary>
        public override int ModifyValue(int value)
        {
            return this.IsNegative ? -Mathf.Abs(value) : Mathf.Abs(value);
        }
    }

    [ClassByType("RESTORE_MANA_FOR_MY_SQUAD")]
    public class RestoreManaForSquadEffect : Effect
    {
        private FormulaSettings percents;
        private bool restoreSelf;

        public FormulaSettings Percents
        {
            get { return this.percents; }
        }

        public bool RestoreSelf
        {
            get { return this.restoreSelf; }
        }

        /// <summary>
        /// Percents doubles as the value formula; RestoreSelf is a separate flag that starts false.
        /// </summary>
        public override FormulaSettings ValueFormula
        {
            get { return this.percents; }
        }
    }

    [ClassByType("SET_MANA_PERCENT")]
    public class SetManaPercentageEffect : Effect
    {
        private FormulaSettings manaPercent;

        public FormulaSettings ManaPercent
        {
            get { return this.manaPercent; }
        }

        public override FormulaSettings ValueFormula
        {
            get { return this.manaPercent; }
        }
    }

    [ClassByType("BLOCK")]
    public class BlockEffect : Effect
    {
        /// <summary>
        /// A plain integer rather than a formula, which is why ValueFormula returns null for this
        /// effect.
        /// </summary>
        private int durability;

        public int Durability
        {
            get { return this.durability; }
        }

        public override FormulaSettings ValueFormula
        {
            get { return null; }
        }
    }

    [ClassByType("REMOVE_NEGATIVE_EFFECTS")]
    public class CleansingEffect : Effect
    {
        private bool positives;
        /// <summary>
        /// Negatives starts true and positives false, so with no other data only the negatives flag
        /// is set.
        /// </summary>
        private bool negatives = true;

        public bool Negatives
        {
            get { return this.negatives; }
        }

        public bool Positives
        {
            get { return this.positives; }
        }

        public override FormulaSettings ValueFormula
        {
            get { return null; }
        }
    }

    [ClassByType("ADD_MAX_HP")]
    public sealed class AddMaxHpEffect : Effect
    {
        private FormulaSettings hpAmount;
        private bool isPercent;

        public FormulaSettings HpAmount
        {
            get { return this.hpAmount; }
        }

        public override FormulaSettings ValueFormula
        {
            get { return this.hpAmount; }
        }

        public bool IsPercent
        {
            get { return this.isPercent; }
        }
    }

    [ClassByType("MODIFY_EXP")]
    public sealed class ModifyExperienceEffect : Effect
    {
        private FormulaSettings percentValue;
        /// <summary>
        /// As in AddMaxHpEffect, the formula is exposed twice and isPercent starts false.
        /// </summary>
        private bool isPercent;

        public FormulaSettings PercentValue
        {
            get { return this.percentValue; }
        }

        public override FormulaSettings ValueFormula
        {
            get { return this.percentValue; }
        }

        public bool IsPercent
        {
            get { return this.isPercent; }
        }
    }

    [ClassByType("STUN_EFFECT")]
    public class StunEffect : Effect
    {
        private FormulaSettings damagePercent;
        private FormulaSettings manaPercent;

        public FormulaSettings DamagePercent
        {
            get { return this.damagePercent; }
        }

        public FormulaSettings ManaPercent
        {
            get { return this.manaPercent; }
        }

        /// <summary>
        /// Returns the mana formula, not the damage one, so anything reading ValueFormula sees only
        /// ManaPercent.
        /// </summary>
        public override FormulaSettings ValueFormula
        {
            get { return this.manaPercent; }
        }
    }
}
