/*
 * Base settings for every ability mechanics, plus the enums that mechanics subclasses and the
 * effects share: mechanics type, triggering event, comparison, collecting player and rune kind.
 * Each concrete subclass is bound to a type string through ClassByType and carries its own extra
 * fields. Whether a mechanics counts as active is derived only from ManaCost, which is null at
 * this level.
 */
using System;
using Match3.Common;
using UnityEngine.UI;

namespace Game.Settings
{
	public abstract class AbilityMechanics : Info<AbilityMechanics>
	{
		#region Type enum

		public enum Type
		{
			ON_ACTIVATE_INSTANT_ABILITY,
			ACTIVE_CONTINUOUS_EFFECT,
			ACTIVE_CONTINUOUS_ONCE_PER_COMBINATION_EFFECT,
			ACTIVE_CONTINUOUS_ON_START,
			BLEEDING_INJURY,
			ACTIVE_CONTINUOUS_ON_COMBINATION_DAMAGE,
			STUN,
			BATTLE_CRY,
			ON_ACTIVE_ABILITY_USED,
			ON_DAMAGE,
			ON_COMBINATION_COLLECTED,
			ON_MANA_FOR_COMBINATION_COLLECTED,
			ON_RUNE_DESTROYED,
			CHARGE_ON_RUNE_DESTROYED,
			COUNT_RUNES,
			ON_BONUS_RUNE_CREATED,
			ON_BATTLE_START,
			ON_START_TURN,
			ON_PASSIVE_TURN,
			ON_FINISH_TURN,
			ON_HP_LEVEL,
			ON_MANA_PERCENT,
			ON_ITEM_EQUIPPED,
			ON_MANA_CHANGE
		}

		#endregion // Type enum

		#region Event enum
		public enum EventType
		{
			NONE,
			DEAL_DAMAGE,

			START_TURN,
			FINISH_TURN,
			RUNES_DESTROYED,
			EXPLODE_RUNES_GROUP,
			RUNE_CREATED,
			ACTIVATE_ABILITY,
			COMBINATION_COLLECTED,
			BATTLE_START,
			ITEM_EQUIPPED,
			MANA_CHANGED,
			SWITCH_TURN
		}
		#endregion //Event enum

		#region CompareType enum

		public enum CompareType
		{
			LESS, LESS_OR_EQUAL, GREATER, GREATER_OR_EQUAL, EQUAL, NOT_EQUAL
		}

		#endregion // CompareType enum

		#region Collector enum
		public enum Collector
		{
			ANY,
			MY_PLAYER,
			ENEMY_PLAYER
		}
		#endregion //Collector enum

		#region RuneType enum

		public enum RuneType
		{
			SIMPLE,
			HORIZONTAL,
			VERTICAL,
			EXPLOSION,
			CLEANUP,
			OVERFLOW,
			WILD,
			JOKER
		}

		#endregion // RuneType enum

		protected AbilityMechanics()
		{ }

		public Type MechanicsType => type;
		public Effect[] Effects => effects;
		/// <summary>
		/// Active exactly when a subclass overrides ManaCost and that formula is non-null; with
		/// this base default every mechanics is passive.
		/// </summary>
		public bool IsActive => ManaCost != null;
		/// <summary>
		/// OnActivateInstantAbilityMechanics overrides this with a configured formula; the other
		/// direct subclasses shown keep null.
		/// </summary>
		public virtual FormulaSettings ManaCost => null;
		public string Animaton
		{
			get => animation;
			set => animation = value;
		}
		public string[] Sounds
		{
			get => sounds;
			set => sounds = value;
		}
		public int DamageSoundType => damageSoundType;

		/// <summary>
		/// Used when no type is configured.
		/// </summary>
		private Type type = Type.ACTIVE_CONTINUOUS_EFFECT;
		private Effect[] effects;
		/// <summary>
		/// Empty, not null, when no animation is configured.
		/// </summary>
		private string animation = string.Empty;
		private string[] sounds;
		private int damageSoundType = 0;
	}
}
