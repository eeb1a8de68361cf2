/*
 * Adds the settings multiplier to the owner's ability damage percent when a MANA_PERCENTAGE
 * payload arrives, and undoes it on Cancel. lastValue records what was applied.
 */
using System;
using UnityEngine;

namespace Game.Battle
{
	[Settings.ClassByType("MULTIPLY_COMBINATION_DAMAGE")]
	public class MultipleCombinationDamageEffect : Effect
	{
		public int lastValue;
		OnActivateAbilityArgs activateArgs;

		public MultipleCombinationDamageEffect()
		{

		}

		public override EffectType GetEffectType()
		{
			return lastValue > 0 ? EffectType.AttackPositive : lastValue < 0 ? EffectType.AttackNegative : EffectType.Other;
		}

		public override BotAdvLogic.HeroAbility BotHelperAbilityType { get { return BotAdvLogic.HeroAbility.DamageBuff; } }

		protected int DamagePercentsValue
		{
			get { return GetFormula(((Settings.MultipleCombinationDamageEffect)effect).Multiplier).ValueInt; }
		}

		protected override bool OnApply(AbilityMechanicsArgs args)
		{
			Debug.LogError("MultipleCombinationDamageEffect - NOT IMPLEMENTED ON SERVER-SIDE");

			activateArgs = args as OnActivateAbilityArgs;
			// Any other payload type only logs a warning and returns false.
			switch (args.ArgsType)
			{
				case AbilityMechanicsArgs.Type.MANA_PERCENTAGE:
					{
						lastValue = DamagePercentsValue;
						// A positive value raises the Positive part; a negative one raises the
						// Negative part by its magnitude, so -15 adds 15.
						if (lastValue > 0)
						{
							heroOwner.ModifierAbilityDamagePersent.Positive += lastValue;
						}
						else if (lastValue < 0)
						{
							heroOwner.ModifierAbilityDamagePersent.Negative -= lastValue;
						}

						if (activateArgs != null)
						{
							AddBuff(heroOwner, activateArgs.Type);
						}

						return true;
					}
				default:
					Debug.LogWarning("Not implemented");
					return false;
			}
		}

		public override void Cancel()
		{
			base.Cancel();

			if (activateArgs != null)
			{
				RemoveBuff(heroOwner, activateArgs.Type);
				activateArgs = null;
			}

			// Subtracts the recorded lastValue from the same part it was added to, then resets it
			// to zero, so a repeated Cancel changes nothing.
			if (lastValue > 0)
			{
				heroOwner.ModifierAbilityDamagePersent.Positive -= lastValue;
			}
			else if (lastValue < 0)
			{
				heroOwner.ModifierAbilityDamagePersent.Negative += lastValue;
			}

			lastValue = 0;
		}
	}
}
