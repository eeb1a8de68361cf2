/*
 * Grants a hero extra ability damage percent equal to its current share of mana, replacing the old
 * bonus each time it is applied again. OnApply first cancels the previous bonus, then takes the
 * hero from a ManaChangeArgs payload or else uses the owner. Cancel undoes the stored amount
 * before clearing target.
 */
using UnityEngine;
using Game.Common;

namespace Game.Battle
{
	[Settings.ClassByType("CHANGE_ABILITY_DAMAGE_MULTIPLIER_PROPORTIONAL_TO_MANA")]
	public class ChangeAbilityDamageMultiplierProportionalToManaEffect : Effect
	{
		OnActivateAbilityArgs args;
		int additionalDamagePercents;
		private Hero target;

		public ChangeAbilityDamageMultiplierProportionalToManaEffect()
		{

		}

		public override EffectType GetEffectType()
		{
			return additionalDamagePercents > 0 ? EffectType.AttackPositive : EffectType.AttackNegative;
		}

		public override BotAdvLogic.HeroAbility BotHelperAbilityType { get { return BotAdvLogic.HeroAbility.DamageBuff; } }

		protected override bool OnApply(AbilityMechanicsArgs args)
		{
			Cancel();

			if (args.ArgsType == AbilityMechanicsArgs.Type.MANA_CHANGED)
			{
				var manaArgs = (ManaChangeArgs)args;
				// Mana-change reapplications carry no activation args, so no buff marker is added
				// for them.
				this.args = null;
				target = manaArgs.Hero;
			}
			else
			{
				this.args = args as OnActivateAbilityArgs;
				target = heroOwner;
			}
			// For NormalizedMana 0.37 the bonus is 37 percent, added to
			// ModifierAbilityDamagePersent.Positive; zero mana adds nothing.
			additionalDamagePercents = Mathf.RoundToInt(target.NormalizedMana * 100);

			Apply(additionalDamagePercents, false);
			return true;
		}

		public override void Cancel()
		{
			base.Cancel();
			// target doubles as the applied flag, so a second Cancel changes nothing. Apply must
			// run before target is cleared because Apply writes to target.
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
				target.ModifierAbilityDamagePersent.Positive += inverse ? -value : value;
			}
			else if (value < 0)
			{
				target.ModifierAbilityDamagePersent.Negative -= inverse ? -value : value;
			}

			if (args != null)
			{
				if (inverse)
				{
					RemoveBuff(target, args.Type);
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
