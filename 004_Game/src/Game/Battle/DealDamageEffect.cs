/*
 * Deals the settings damage formula to the enemy as ability damage; with EnableReverseAttack, the
 * side of the first aggressor decides who takes it.
 */
using UnityEngine;
using Match3.Field;
using Match3.Common;

namespace Game.Battle
{
	[Settings.ClassByType("DEAL_DAMAGE")]
	public class DealDamageEffect : Effect
	{
		public DealDamageEffect()
		{

		}

		public override EffectType GetEffectType()
		{
			return EffectType.Other;
		}

		public override BotAdvLogic.HeroAbility BotHelperAbilityType { get { return BotAdvLogic.HeroAbility.Damage; } }

		public override bool IsDamageEffect { get { return true; } }

		protected override bool OnApply(AbilityMechanicsArgs args)
		{
			var dealDamageEffect = (Settings.DealDamageEffect)effect;
			var formula = dealDamageEffect.Damage;

			int dmg = GetFormula(formula).ValueInt;

			if (dealDamageEffect.EnableReverseAttack)
			{
				// Reverse attack requires an OnDamageArgs payload, and the cast throws otherwise.
				// If the first aggressor belongs to this effect's player the enemy is hit; if not,
				// the owner's side takes the damage.
				var attackArgs = (OnDamageArgs)args;
				if (attackArgs.Aggressor[0].Owner == playerOwner)
				{
					DamageEnemy(dmg, HealthManager.DamageType.AbilityDamage, EffectDamage.Ability);
				}
				else
				{
					DamageSelf(dmg, HealthManager.DamageType.AbilityDamage, EffectDamage.Ability);
				}
			}
			else
			{
				DamageEnemy(dmg, HealthManager.DamageType.AbilityDamage, EffectDamage.Ability);
			}
			return true;
		}
	}
}
