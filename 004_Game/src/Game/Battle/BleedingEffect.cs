/*
 * Applies one tick of bleeding damage when given BleedingInjuryArgs and returns false, dealing
 * nothing, for any other payload.
 */
using UnityEngine;

namespace Game.Battle
{
	[Settings.ClassByType("BLEEDING")]
	public class BleedingEffect : Effect
	{
		public override bool IsDamageEffect { get { return true; } }

		public BleedingEffect()
		{

		}

		public override EffectType GetEffectType()
		{
			return EffectType.Other;
		}

		public override BotAdvLogic.HeroAbility BotHelperAbilityType { get { return BotAdvLogic.HeroAbility.Bleeding; } }

		protected override bool OnApply(AbilityMechanicsArgs args)
		{
			if (args is BleedingInjuryArgs)
			{
				var injuryArgs = (BleedingInjuryArgs)args;
				// Default path: the settings damage formula, scaled by MultiplyValue, is dealt as
				// ability damage. Otherwise the previous damage goes through
				// ModifyPeriodicDamageValue and MultiplyValue and is dealt as base damage through
				// DamageEnemyImmutable.
				if (injuryArgs.UseDefaultDamage)
				{
					int dmg = GetFormula(((Settings.BleedingEffect)effect).Damage).ValueInt;
					dmg = MultiplyValue(dmg, true);
					DamageEnemy(dmg, HealthManager.DamageType.AbilityDamage, EffectDamage.Ability);
				}
				else
				{
					int dmg = MultiplyValue(ModifyPeriodicDamageValue(injuryArgs.PreviousDamage), true);
					DamageEnemyImmutable(dmg, HealthManager.DamageType.BaseDamage);
				}

				return true;
			}
			return false;
		}
	}
}
