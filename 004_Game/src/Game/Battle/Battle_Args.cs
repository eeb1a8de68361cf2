/*
 * Event payloads for the battle ability system: each class derives from AbilityMechanicsArgs,
 * passes a fixed Type tag to its base constructor, and exposes the values it was built with
 * through read-only getters. Effects receive a payload in OnApply and choose what to do either by
 * comparing ArgsType with a tag or by casting with is/as, so the tag passed to base must stay
 * matched to its class. Apart from OnActivateAbilityArgs.Mechanics, which has a public setter, no
 * member can be reassigned after construction. Arrays and lists are held by reference, so the
 * caller's collection and the payload's are the same object.
 */
namespace Game.Battle
{
	/// <summary>
	/// Carries the hero that one combination concerns; ChangeDamageMultiplierEffect reads Hero as
	/// its affected hero when its target setting is Affected_Hero. Its tag is
	/// ACTIVE_CONTINUOUS_ONCE_PER_COMBINATION_EFFECT.
	/// </summary>
	public class ActiveContinuousOncePerMemberCombinationArgs : AbilityMechanicsArgs
	{
		private Hero target;
		private int manaForCombination;

		public ActiveContinuousOncePerMemberCombinationArgs(Hero target, int manaForCombination)
			: base(Type.ACTIVE_CONTINUOUS_ONCE_PER_COMBINATION_EFFECT)
		{
			this.target = target;
			this.manaForCombination = manaForCombination;
		}

		public Hero Hero { get { return target; } }
		public int ManaForCombination { get { return manaForCombination; } }
	}

	/// <summary>
	/// BleedingEffect takes its damage from settings when UseDefaultDamage is true; when it is
	/// false, it rescales PreviousDamage instead.
	/// </summary>
	public class BleedingInjuryArgs : AbilityMechanicsArgs
	{
		private bool useDefaultDamage;
		private int previousDamage;

		public BleedingInjuryArgs(bool useDefaultDamage, int previousDamage)
			: base(Type.BLEEDING)
		{
			this.useDefaultDamage = useDefaultDamage;
			this.previousDamage = previousDamage;
		}

		/// <summary>
		/// Same as (true, 0): default damage, with the previous damage unused.
		/// </summary>
		public BleedingInjuryArgs()
			: this(true, 0)
		{
		}

		public bool UseDefaultDamage { get { return useDefaultDamage; } }
		public int PreviousDamage { get { return previousDamage; } }
	}

	/// <summary>
	/// Signals an ability activation; AbilityType tells effects which buff marker to add or remove
	/// through AddBuff and RemoveBuff.
	/// </summary>
	public class OnActivateAbilityArgs : AbilityMechanicsArgs
	{
		public enum AbilityType
		{
			Simple,
			Buff,
			Debuff
		}

		private AbilityType abilityType;

		/// <summary>
		/// Plain activation with no buff direction and no Mechanics.
		/// </summary>
		public OnActivateAbilityArgs()
			: base(AbilityMechanicsArgs.Type.ABILITY_ACTIVATED)
		{
			abilityType = AbilityType.Simple;
		}

		/// <summary>
		/// isNegative true gives Debuff and false gives Buff; mechanics is kept so
		/// ChangeDamageMultiplierEffect can read and update its LastValue across applications.
		/// </summary>
		public OnActivateAbilityArgs(bool isNegative, ActiveContinuousEffectMechanics mechanics)
			: base(AbilityMechanicsArgs.Type.ABILITY_ACTIVATED)
		{
			Mechanics = mechanics;
			abilityType = isNegative ? AbilityType.Debuff : AbilityType.Buff;
		}

		public OnActivateAbilityArgs(bool isNegative)
			: base(AbilityMechanicsArgs.Type.ABILITY_ACTIVATED)
		{
			abilityType = isNegative ? AbilityType.Debuff : AbilityType.Buff;
		}

		/// <summary>
		/// The only settable member of these payloads; it stays null when either of the other two
		/// constructors is used.
		/// </summary>
		public ActiveContinuousEffectMechanics Mechanics { get; set; }
		/// <summary>
		/// Because this property is named Type, it hides the base's Type enum inside this class,
		/// which is why the constructors write AbilityMechanicsArgs.Type in full.
		/// </summary>
		public AbilityType Type { get { return abilityType; } }
	}

	/// <summary>
	/// Carries no data; the tag alone identifies the event.
	/// </summary>
	public class BattleCryArgs : AbilityMechanicsArgs
	{
		public BattleCryArgs()
			: base(Type.BATTLE_CRY)
		{

		}
	}

	public class BattleStartArgs : AbilityMechanicsArgs
	{
		public BattleStartArgs()
			: base(Type.BATTLE_START)
		{
		}
	}

	/// <summary>
	/// DealDamageEffect reads Aggressor[0].Owner when reverse attack is enabled, so a payload sent
	/// to it needs at least one aggressor.
	/// </summary>
	public class OnDamageArgs : AbilityMechanicsArgs
	{
		private int damage;
		private Hero[] aggressor;
		private Hero[] victim;

		public OnDamageArgs(int damage, Hero[] aggressor, Hero[] victim)
			: base(Type.DEAL_DAMAGE)
		{
			this.damage = damage;
			this.aggressor = aggressor;
			this.victim = victim;
		}

		public int Damage { get { return damage; } }
		public Hero[] Aggressor { get { return aggressor; } }
		public Hero[] Victim { get { return victim; } }
	}

	public class StunArgs : AbilityMechanicsArgs
	{
		private Hero target;

		public StunArgs(Hero target)
			: base(Type.STUN)
		{
			this.target = target;
		}

		public Hero Target { get { return target; } }
	}

	public class ItemEquippedArgs : AbilityMechanicsArgs
	{
		private Local.ItemProgress item;

		public ItemEquippedArgs(Local.ItemProgress item)
			: base(Type.ITEM_EQUIPPED)
		{
			this.item = item;
		}

		public Local.ItemProgress Item { get { return item; } }
	}

	/// <summary>
	/// The list is stored by reference, so changes the sender makes to it afterwards show through
	/// BonusRunes.
	/// </summary>
	public class BonusRuneCreatedArgs : AbilityMechanicsArgs
	{
		private System.Collections.Generic.List<Match3.Runes.Rune> bonusRunes;

		public BonusRuneCreatedArgs(System.Collections.Generic.List<Match3.Runes.Rune> bonusRunes)
			: base(Type.BONUS_RUNE_CREATED)
		{
			this.bonusRunes = bonusRunes;
		}

		public System.Collections.Generic.List<Match3.Runes.Rune> BonusRunes { get { return bonusRunes; } }
	}

	public class ChargeOnRuneDestructionArgs : AbilityMechanicsArgs
	{
		private Match3.Common.HeroClass color;
		private int charge;

		public ChargeOnRuneDestructionArgs(Match3.Common.HeroClass color, int charge)
			: base(Type.CHARGE_ON_RUNE_DESTRUCTION)
		{
			this.color = color;
			this.charge = charge;
		}

		public Match3.Common.HeroClass Color { get { return color; } }
		public int Charge { get { return charge; } }
	}

	public class CombinationCollectedArgs : AbilityMechanicsArgs
	{
		private Player player;
		private Match3.Common.HeroClass color;
		private int amount;
		private int manaForCollectedCombination;

		public CombinationCollectedArgs(Player player, Match3.Common.HeroClass color, int amount, int manaForCollectedCombination)
			: base(Type.COMBINATION_COLLECTED)
		{
			this.player = player;
			this.color = color;
			this.amount = amount;
			this.manaForCollectedCombination = manaForCollectedCombination;
		}

		public Player Player { get { return player; } }
		public Match3.Common.HeroClass Color { get { return color; } }
		public int Amount { get { return amount; } }
		public int ManaForCollectedCombination { get { return manaForCollectedCombination; } }
	}

	public class LessRunesArgs : AbilityMechanicsArgs
	{
		private Match3.Common.HeroClass color;
		private int runeNumber;

		public LessRunesArgs(Match3.Common.HeroClass color, int runeNumber)
			: base(Type.NOT_ENOUGH_RUNES)
		{
			this.color = color;
			this.runeNumber = runeNumber;
		}

		public Match3.Common.HeroClass Color { get { return color; } }
		public int RuneNumber { get { return runeNumber; } }
	}

	public class RunesDestroyedArgs : AbilityMechanicsArgs
	{
		private Match3.Common.HeroClass color;
		private int amount;

		public RunesDestroyedArgs(Match3.Common.HeroClass color, int amount)
			: base(Type.RUNES_DESTROYED)
		{
			this.color = color;
			this.amount = amount;
		}

		public Match3.Common.HeroClass Color { get { return color; } }
		public int Amount { get { return amount; } }
	}

	public class HpLevelArgs : AbilityMechanicsArgs
	{
		private Player player;
		private double currentHpLevel;

		public HpLevelArgs(Player player, double currentHpLevel)
			: base(Type.HP_LEVEL)
		{
			this.player = player;
			this.currentHpLevel = currentHpLevel;
		}

		public Player Player { get { return player; } }
		public double CurrentHpLevel { get { return currentHpLevel; } }
	}

	public class ManaAddedArgs : AbilityMechanicsArgs
	{
		private Hero hero;
		private int addedMana;

		public ManaAddedArgs(Hero hero, int addedMana)
			: base(Type.MANA_ADDED)
		{
			this.hero = hero;
			this.addedMana = addedMana;
		}

		public Hero Hero { get { return hero; } }
		public int AddedMana { get { return addedMana; } }
	}

	/// <summary>
	/// ChangeAbilityDamageMultiplierProportionalToManaEffect casts a MANA_CHANGED payload to this
	/// class and uses Hero as the hero whose mana sets the bonus.
	/// </summary>
	public class ManaChangeArgs : AbilityMechanicsArgs
	{
		private Hero hero;
		private int currentMana;
		private int previousMana;
		private int maxMana;

		public ManaChangeArgs(Hero hero, int currentMana, int previousMana, int maxMana)
			: base(Type.MANA_CHANGED)
		{
			this.hero = hero;
			this.currentMana = currentMana;
			this.previousMana = previousMana;
			this.maxMana = maxMana;
		}

		public Hero Hero { get { return hero; } }
		public int CurrentMana { get { return currentMana; } }
		public int PreviousMana { get { return previousMana; } }
		public int MaxMana { get { return maxMana; } }
	}

	/// <summary>
	/// MultipleCombinationDamageEffect reacts to the MANA_PERCENTAGE tag without reading these
	/// fields.
	/// </summary>
	public class ManaPercentArgs : AbilityMechanicsArgs
	{
		private Hero hero;
		private int currentMana;
		private int maxMana;
		private bool canDamageCombo;

		public ManaPercentArgs(Hero hero, int currentMana, int maxMana, bool canDamageCombo)
			: base(Type.MANA_PERCENTAGE)
		{
			this.hero = hero;
			this.currentMana = currentMana;
			this.maxMana = maxMana;
			this.canDamageCombo = canDamageCombo;
		}

		public Hero Hero { get { return hero; } }
		public int CurrentMana { get { return currentMana; } }
		public int MaxMana { get { return maxMana; } }
		public bool CanDamageCombo { get { return canDamageCombo; } }
	}

	/// <summary>
	/// Like BattleCryArgs, this carries only its tag; so does PassiveTurnArgs.
	/// </summary>
	public class FinishTurnArgs : AbilityMechanicsArgs
	{
		public FinishTurnArgs()
			: base(Type.FINISH_TURN)
		{
		}
	}

	public class PassiveTurnArgs : AbilityMechanicsArgs
	{
		public PassiveTurnArgs()
			: base(Type.PASSIVE_TURN)
		{

		}
	}

	public class StartTurnArgs : AbilityMechanicsArgs
	{
		private Player player;

		public StartTurnArgs(Player player)
			: base(Type.START_TURN)
		{
			this.player = player;
		}

		public Player Player { get { return player; } }
	}
}
