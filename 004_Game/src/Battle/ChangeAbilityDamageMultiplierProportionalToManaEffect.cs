/*
 * Raises a hero's ability damage percent modifier by that hero's mana, expressed as a whole
 * percentage. Each OnApply first cancels the previous bonus, then picks the target: the hero from
 * MANA_CHANGED args, otherwise the owner, keeping activation args for buff bookkeeping. Cancel
 * takes off exactly the stored percentage and clears the target, so repeated applies replace the
 * bonus rather than stack it.
 */
using Match3;

namespace Battle
{
	//Увеличение урона от способности пропорционально мане
	[Base.ClassByType("CHANGE_ABILITY_DAMAGE_MULTIPLIER_PROPORTIONAL_TO_MANA")]
	public class ChangeAbilityDamageMultiplierProportionalToManaEffect : Effect
	{
		private OnActivateAbilityArgs args;
		private int additionalDamagePercents;
		private Hero target;

		public override EffectType GetEffectType()
		{
			return additionalDamagePercents <= 0 ? EffectType.DamageDown : EffectType.DamageUp;
		}

		public override BotAdvLogic.HeroAbility BotHelperAbilityType
		{
			get
			{
				return BotAdvLogic.HeroAbility.DamageBuff;
			}
		}

		protected override bool OnApply(AbilityMechanicsArgs args)
		{
			this.Cancel();
			// MANA_CHANGED leaves args null, so in that case no buff entry is added or removed.
			if (args.ArgsType == AbilityMechanicsArgs.Type.MANA_CHANGED)
			{
				this.args = null;
				target = (args as ManaChangeArgs).Hero;
			}
			else
			{
				this.args = args as OnActivateAbilityArgs;
				target = heroOwner;
			}

			// Example: a NormalizedMana of 0.456 rounds to 46, so 46 is added to the positive
			// percent modifier; at zero mana nothing is added.
			additionalDamagePercents = Mathf.RoundToInt(target.NormalizedMana * 100);
			
			Apply(additionalDamagePercents, false);

			return true;
		}

		public override void Cancel()
		{
			base.Cancel();
			if (target != null)
			{
				Apply(additionalDamagePercents, true);
				additionalDamagePercents = 0;
				target = null;
			}
		}

		protected void Apply(int value, bool inverse)
		{
			if (value > 0)
			{
				target.ModifierAbilityDamagePersent.Positive += !inverse ? value : -value;
			}
			else if (value < 0)
			{
				// Negative holds the magnitude: a value of -10 adds 10 to Negative, and the
				// inverse call subtracts those 10 again.
				target.ModifierAbilityDamagePersent.Negative -= !inverse ? value : -value;
			}
			
			if (args != null)
			{
				if (inverse)
				{
					RemoveBuff(target, args.Type);
					// Cleared once removed; kept until then, so Cancel removes the buff entry
					// that the apply added.
					args = null;
				}
				else
				{
					AddBuff(target, args.Type);
				}
			}
		}

	}
}
