/*
 * Deals ability damage to the enemy equal to the opposing player's LastDamage scaled by how full
 * the owner's mana is; LastDamage 40 with 30 of 60 mana gives 20.
 */
using UnityEngine;
using Game.Common;

namespace Game.Battle
{
	[Settings.ClassByType("DEAL_DAMAGE_PROPORTIONAL_TO_MANA_LEVEL")]
	public class DealDamageProportionalToOwnerManaEffect : Effect
	{
		public DealDamageProportionalToOwnerManaEffect()
		{

		}

		public override EffectType GetEffectType()
		{
			return EffectType.Other;
		}

		public override BotAdvLogic.HeroAbility BotHelperAbilityType { get { return BotAdvLogic.HeroAbility.Damage; } }

		protected override bool OnApply(AbilityMechanicsArgs args)
		{
			int dmgLast = SingletonBehaviour<Session>.Instance.GetEnemyOf(playerOwner).LastDamage;
			DamageEnemy(Mathf.RoundToInt((float)dmgLast * (float)heroOwner.Mana / heroOwner.ManaMax), HealthManager.DamageType.AbilityDamage, EffectDamage.Ability);
			return true;
		}
	}
}
