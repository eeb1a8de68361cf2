/*
 * Base for arguments passed to ability mechanics. Each instance carries one Type tag, set in the
 * constructor and read through ArgsType, so handlers can tell kinds apart.
 */
namespace Game.Battle
{
	using System;

	using UnityEngine;

	public abstract class AbilityMechanicsArgs
	{
		public enum Type
		{
			BATTLE_CRY,
			DEAL_DAMAGE,
			STUN,
			NOT_ENOUGH_RUNES,
			RUNES_DESTROYED,
			ABILITY_ACTIVATED,
			COMBINATION_COLLECTED,
			MANA_PERCENTAGE,
			BATTLE_START,
			MANA_ADDED,
			BLEEDING,
			PASSIVE_TURN,
			BONUS_RUNE_CREATED,
			START_TURN,
			HP_LEVEL,
			FINISH_TURN,
			CHARGE_ON_RUNE_DESTRUCTION,
			ITEM_EQUIPPED,
			ACTIVE_CONTINUOUS_ONCE_PER_COMBINATION_EFFECT,
			MANA_CHANGED
		}

		/// <summary>
		/// The initializer value is always overwritten by the constructor.
		/// </summary>
		private Type type = Type.ABILITY_ACTIVATED;

		public AbilityMechanicsArgs(Type type)
		{
			this.type = type;
		}

		public Type ArgsType { get { return type; } }
	}

}
