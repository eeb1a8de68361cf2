/*
 * Defines battle effect types as subclasses of Effect, each tagged with one or more
 * ClassByTypeAttribute text ids. GetEffectInherits scans the base type's assembly and builds an
 * id-to-type dictionary, so an id read as text can be turned into a concrete class. Each effect
 * exposes its settings through read-only properties and reduces them to one integer via
 * GetIntValue. For most types, GetIntValue evaluates a FormulaSettings with FormulaManager against
 * the given hero, item and PlayerProgress.Instance. Types without a formula field return 0.
 */
using System;
using Base;
using System.Collections.Generic;
using System.Reflection;
using Local;
using Match3.Mechanics.Common;

namespace Base
{
    /// <summary>
    /// AllowMultiple lets one class carry several ids; each id becomes its own dictionary key that
    /// maps to the same type.
    /// </summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct, AllowMultiple = true, Inherited = false)]
    class ClassByTypeAttribute : global::System.Attribute
    {
        string type;

        public ClassByTypeAttribute(string id)
        {
            this.type = id;
        }

        public string Type
        {
            get { return type; }
        }

        /// <summary>
        /// Only classes strictly derived from baseType qualify, not baseType itself, and abstract
        /// subclasses are included if they are tagged. Dictionary.Add throws ArgumentException when
        /// two attributes share an id, so ids must be unique across the scanned assembly.
        /// </summary>
        public static Dictionary<string, global::System.Type> GetEffectInherits(global::System.Type baseType)
        {
            Dictionary<string, global::System.Type> types = new Dictionary<string, global::System.Type>();

            // Only the assembly that declares baseType is scanned; subclasses defined in other
            // assemblies are never registered.
            global::System.Type[] all = global::System.Reflection.Assembly.GetAssembly(baseType).GetTypes();

            foreach (global::System.Type type in all)
            {
                if (type.IsClass && type.IsSubclassOf(baseType))
                {
                    object[] atts = type.GetCustomAttributes(typeof(ClassByTypeAttribute), true);
                    foreach (object att in atts)
                    {
                        types.Add((att as ClassByTypeAttribute).Type, type);
                    }
                }
            }

            return types;  
        }
    }

    /// <summary>
    /// Holds the data shared by every effect: a type id, formatting text and an image file name.
    /// All three default to empty strings and are exposed only through getters. Subclasses supply
    /// GetIntValue.
    /// </summary>
    public abstract class Effect : Info<Effect>
    {
        string type = string.Empty;
        string formatting = string.Empty;
        string imageFileName = string.Empty;

        protected Effect(){}

        public string EffectType {get {return type;}}
        public string Formatting {get {return formatting;}}
        public string ImageFileName {get {return imageFileName;}}

        /// <summary>
        /// Returns the effect's main number for a given hero and item; any formula is re-evaluated
        /// on each call.
        /// </summary>
        public abstract int GetIntValue(HeroProgress hero, ItemProgress item);
    }

    #region Hooks
    [ClassByTypeAttribute("BLEEDING")]
    public class BleedingEffect : Effect
	{
		FormulaSettings damage;
        List<int> bloodBleedingIDs;

		/// <summary>
		/// Fills the list with two fixed ids on every construction. No member shown here reads or
		/// exposes the list.
		/// </summary>
		public BleedingEffect() : base()
		{
            List<int> tmp = new List<int>();
            tmp.Add(22100301);
            tmp.Add(3100101);

            this.bloodBleedingIDs = tmp;
		}

		public FormulaSettings Damage {get {return damage;}}

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            // Returns the ValueInt of the damage formula for this hero and item. The two nulls and
            // the player progress singleton are passed in the same positions by every
            // formula-based effect below.
            return FormulaManager.GetFormula(damage, hero, null, null, PlayerProgress.Instance, item).ValueInt;
        }
	}

	[ClassByTypeAttribute("CHANGE_ABILITY_DAMAGE_MULTIPLIER_PROPORTIONAL_TO_MANA")]
	public class ChangeAbilityDamageMultiplierProportionalToManaEffect : Effect
	{	
		public ChangeAbilityDamageMultiplierProportionalToManaEffect() : base()
		{}

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            // This type has no formula field, so its value is always 0.
            return 0;
        }
	}

	[ClassByTypeAttribute("CHANGE_DAMAGE_MULTIPLIER")]
	public class ChangeDamageMultiplierEffect : Effect
	{
		FormulaSettings multiplier;
		EffectTarget target;	
        bool modifyHeroDamage;
        /// <summary>
        /// By default the multiplier applies to ability damage rather than hero damage, and is
        /// treated as a percentage.
        /// </summary>
        bool modifyAbilityDamage = true;
        bool isPercent = true;

		public ChangeDamageMultiplierEffect() : base()
		{}

        public FormulaSettings Multiplier { get {return this.multiplier;}}
        public EffectTarget Target { get {return this.target;}}
        public bool ModifyAbilityDamage { get {return this.modifyAbilityDamage;}}
        public bool ModifyHeroDamage { get {return this.modifyHeroDamage;}}
        public bool IsPercent { get {return this.isPercent;}}

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            return FormulaManager.GetFormula(multiplier, hero, null, null, PlayerProgress.Instance, item).ValueInt;
        }
	}

	[ClassByTypeAttribute("DEAL_DAMAGE")]
	public class DealDamageEffect : Effect
	{
		bool enableReverseAttack;
		FormulaSettings damage;

		public DealDamageEffect() : base()
		{}

		public bool EnableReverseAttack {get {return enableReverseAttack;}}
		public FormulaSettings Damage {get {return damage;}}

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            return FormulaManager.GetFormula(damage, hero, null, null, PlayerProgress.Instance, item).ValueInt;
        }
	}

	[ClassByTypeAttribute("DEAL_DAMAGE_PROPORTIONAL_TO_RUNE_AMOUNT")]
	public class DealDamageProportionalRuneAmountEffect : Effect
	{
		/// <summary>
		/// Defaults: runes of any color count, the runes are destroyed, and destruction is allowed
		/// up to hero level 9.
		/// </summary>
		HeroClass color = HeroClass.All;
		FormulaSettings damagePerRune;
		bool destroyRunes = true;
		int maxHeroLevelForRuneDestruction = 9;

		public DealDamageProportionalRuneAmountEffect() : base()
		{}

		public HeroClass Color {get {return color;}}
		public FormulaSettings DamagePerRune {get {return damagePerRune;}}
		public bool DestroyRunes {get {return destroyRunes;}}
		public int MaxHeroLevelForRuneDestruction {get {return maxHeroLevelForRuneDestruction;}}

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            // Reports the damage for a single rune, not a total for any rune count.
            return FormulaManager.GetFormula(damagePerRune, hero, null, null, PlayerProgress.Instance, item).ValueInt;
        }
	}

	[ClassByTypeAttribute("DEAL_DAMAGE_PROPORTIONAL_TO_MANA_LEVEL")]
	public class DealDamageProportionalToOwnerManaEffect : Effect
	{
		public DealDamageProportionalToOwnerManaEffect() : base()
		{}

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            return 0;
        }
	}

	[ClassByTypeAttribute("MULTIPLY_COMBINATION_DAMAGE")]
	public class MultipleCombinationDamageEffect : Effect
	{
		FormulaSettings multiplier;
		/// <summary>
		/// Defaults to combinations of every color.
		/// </summary>
		HeroClass color = HeroClass.All;

        public MultipleCombinationDamageEffect()
            : base()
		{}

		public HeroClass Color {get {return color;}}
		public FormulaSettings Multiplier {get {return multiplier;}}

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            return FormulaManager.GetFormula(multiplier, hero, null, null, PlayerProgress.Instance, item).ValueInt;
        }
	}

	[ClassByTypeAttribute("HEAL")]
    public class HealEffect : Effect
    {
        FormulaSettings heal;

        public HealEffect() : base()
        {
        }

        public FormulaSettings Heal { get { return heal; } }

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            return FormulaManager.GetFormula(heal, hero, null, null, PlayerProgress.Instance, item).ValueInt;
        }
	}

	[ClassByTypeAttribute("SHIELD")]
	public class ShieldEffect : Effect //Hook
	{
		FormulaSettings durability;
		bool isNegative;
        /// <summary>
        /// Targets the owner's squad unless the value is set otherwise.
        /// </summary>
        EffectTarget target = EffectTarget.My_Squad;

		public ShieldEffect() : base()
		{}

		public FormulaSettings Durability {get {return durability;}}
		public bool IsNegative {get {return isNegative;}}
        public EffectTarget Target { get { return target; } }

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            return FormulaManager.GetFormula(durability, hero, null, null, PlayerProgress.Instance, item).ValueInt;
        }
	}
	#endregion
	
	#region Mana

	[ClassByTypeAttribute("ADD_CONST_MANA")]
	public class AddConstManaEffect : Effect
	{
		FormulaSettings mana;
		EffectTarget target;
        /// <summary>
        /// Defaults to every hero color.
        /// </summary>
        HeroClass color = HeroClass.All;

		public AddConstManaEffect() : base()
		{}

        public FormulaSettings Mana { get { return mana; } }
        public EffectTarget Target { get { return target; } }
        public HeroClass Color { get { return this.color; } }

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            return FormulaManager.GetFormula(mana, hero, null, null, PlayerProgress.Instance, item).ValueInt;
        }
	}

	[ClassByTypeAttribute("BLOCK_MANA_RECEIVING")]
	public class BlockManaReceivingEffect : Effect
	{
		public BlockManaReceivingEffect() : base()
		{}

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            return 0;
        }
	}


	[ClassByTypeAttribute("MODIFY_ADD_MANA_FOR_RUNES")]
	public class ModifyAddManaForRunesEffect : Effect //Hook
	{
		FormulaSettings mana;
		HeroClass runesColor = HeroClass.All;
		/// <summary>
		/// Defaults to runes of any color and to any squad.
		/// </summary>
		EffectTarget target = EffectTarget.Any_Squad;
        bool isNegative;
        bool isPercents;

		public ModifyAddManaForRunesEffect() : base()
		{}

        public FormulaSettings Mana { get { return mana; } }
		
        public HeroClass RunesColor { get {return runesColor;}}
		public EffectTarget Target {get {return target;}}
        public bool IsNegative { get { return isNegative; } }
        public bool IsPercents { get { return this.isPercents; } }

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            // The sign comes only from IsNegative, because the formula's magnitude is taken first.
            // A formula value of -15 gives 15 when IsNegative is false and -15 when it is true.
            int mana = Match3.Mathf.Abs(FormulaManager.GetFormula(this.mana, hero, null, null, PlayerProgress.Instance, item).ValueInt);

            if (IsNegative)    
                return -mana;
            else
                return mana;
        }
	}

	[ClassByTypeAttribute("RESTORE_MANA_FOR_MY_SQUAD")]
    public class RestoreManaForSquadEffect : Effect
    {
        FormulaSettings percents;
        bool restoreSelf;

        public RestoreManaForSquadEffect() : base()
        {
        }

        public FormulaSettings Percents { get { return this.percents; } }
        public bool RestoreSelf { get { return this.restoreSelf; } }

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            // Returns the percents formula's value as is; no scaling to an actual mana amount
            // happens here.
            return FormulaManager.GetFormula(percents, hero, null, null, PlayerProgress.Instance, item).ValueInt;
        }
	}

	[ClassByTypeAttribute("SET_MANA_PERCENT")]
	public class SetManaPercentageEffect : Effect
	{
        FormulaSettings manaPercent;

        public SetManaPercentageEffect() : base()
        {}

        public FormulaSettings ManaPercent { get { return this.manaPercent; } }

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            return FormulaManager.GetFormula(manaPercent, hero, null, null, PlayerProgress.Instance, item).ValueInt;
        }
    }

	#endregion

	#region Damage

	[ClassByTypeAttribute("BLOCK")]
	public class BlockEffect : Effect
    {
        /// <summary>
        /// A plain integer rather than a formula, and GetIntValue does not use it, returning 0
        /// instead.
        /// </summary>
        int durability;

        public BlockEffect()
            : base()
        { }

        public int Durability { get { return durability; } }

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            return 0;
        }
    }

	[ClassByTypeAttribute("REMOVE_NEGATIVE_EFFECTS")]
    public class CleansingEffect : Effect //Hook
    {
        bool positives;
        /// <summary>
        /// By default only negative effects are removed; positives must be enabled explicitly.
        /// </summary>
        bool negatives = true;

        public CleansingEffect() : base()
        {
        }

        public bool Negatives { get { return this.negatives; } }
        public bool Positives { get { return this.positives; } }

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            return 0;
        }
	}
	
	#endregion

	#region UnitStats

	[ClassByTypeAttribute("ADD_MAX_HP")]
	public sealed class AddMaxHpEffect : Effect
	{
		FormulaSettings hpAmount;
		public AddMaxHpEffect() : base()
		{}
		
		public FormulaSettings HpAmount {get {return this.hpAmount;}}

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            return FormulaManager.GetFormula(hpAmount, hero, null, null, PlayerProgress.Instance, item).ValueInt;
        }
	}

	[ClassByTypeAttribute("MODIFY_EXP")]
	public sealed class ModifyExperienceEffect : Effect
	{
		FormulaSettings percentValue;

		public ModifyExperienceEffect() : base()
		{}

		public FormulaSettings PercentValue { get {return percentValue; }}

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            return FormulaManager.GetFormula(percentValue, hero, null, null, PlayerProgress.Instance, item).ValueInt;
        }
	}

    [ClassByTypeAttribute("STUN_EFFECT")]
    public class StunEffect : Effect //Hook
    {
        FormulaSettings damagePercent;
        FormulaSettings manaPercent;

        public StunEffect() : base()
        {
        }

        public FormulaSettings DamagePercent { get { return this.damagePercent; } }
        public FormulaSettings ManaPercent { get { return this.manaPercent; } }

        public override int GetIntValue(HeroProgress hero, ItemProgress item)
        {
            // Reports the mana-percent formula; the damage percent is available only through its
            // own property.
            return FormulaManager.GetFormula(manaPercent, hero, null, null, PlayerProgress.Instance, item).ValueInt;
        }
    }
	#endregion
}
