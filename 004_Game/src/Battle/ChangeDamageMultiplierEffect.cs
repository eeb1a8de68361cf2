/*
 * Adds a formula-derived flat or percent bonus to the damage modifiers of heroes chosen by the
 * base effect's Target, and removes it on Cancel. OnApply evaluates the formula once and stores
 * the value, keeping activation args for buff entries and combination args for the affected hero.
 * Cancel replays the same Apply with inverse set, so the exact stored amount comes back off. The
 * Apply overloads fan out from target selection to squads to single heroes, and the base effect's
 * flags decide whether ability damage, hero damage or both are changed.
 */
namespace Battle
{
	[Base.ClassByType("CHANGE_DAMAGE_MULTIPLIER")]
	public class ChangeDamageMultiplierEffect : Effect
	{
		private OnActivateAbilityArgs args;
		private int additionalDamagePercents;
		private Hero affectedHero;

		public override EffectType GetEffectType()
		{
			// A zero bonus reports Other, since no modifier changes.
			return additionalDamagePercents > 0 ? EffectType.DamageUp : additionalDamagePercents < 0 ? EffectType.DamageDown : EffectType.Other;
		}

		public override BotAdvLogic.HeroAbility BotHelperAbilityType
		{
			get
			{
				Base.ChangeDamageMultiplierEffect effectObj = effect as Base.ChangeDamageMultiplierEffect;
				// Owner and Affected_Hero targets report Unknown to the bot; every other target is
				// classified by the sign of the formula value, with zero also giving Unknown.
				if(effectObj.Target == Base.EffectTarget.Owner || effectObj.Target == Base.EffectTarget.Affected_Hero)
				{
					return BotAdvLogic.HeroAbility.Unknown;
				}

				Base.FormulaSettings formulaSettings = effectObj.Multiplier;
				int bonus =  GetFormula(formulaSettings).ValueInt;
				if(bonus == 0)
				{
					return BotAdvLogic.HeroAbility.Unknown;
				}

				return bonus >= 0 ? BotAdvLogic.HeroAbility.DamageBuff : BotAdvLogic.HeroAbility.DamageDebuff;
			}
		}

		protected override bool OnApply(AbilityMechanicsArgs args)
		{
			this.args = args as OnActivateAbilityArgs;
			ActiveContinuousOncePerMemberCombinationArgs member = args as ActiveContinuousOncePerMemberCombinationArgs;
			// Only combination args supply a hero; with any other args affectedHero stays null.
			affectedHero = member == null ? null : member.Hero;

			Base.FormulaSettings baseFormula = (effect as Base.ChangeDamageMultiplierEffect).Multiplier;

			additionalDamagePercents = GetFormula(baseFormula).ValueInt;

			Apply(additionalDamagePercents, false);

			return true;
		}

		public override void Cancel()
		{
			base.Cancel();

			// Undoing uses the stored value, and resetting it to zero makes a second Cancel do
			// nothing.
			if (additionalDamagePercents != 0)
			{
				Apply(additionalDamagePercents, true);
				additionalDamagePercents = 0;
			}
		}

		protected void Apply(int value, bool inverse)
		{
			switch ((effect as Base.ChangeDamageMultiplierEffect).Target)
			{
				case Base.EffectTarget.Owner:
					Apply(value, heroOwner, inverse);
					break;

				case Base.EffectTarget.Affected_Hero:
					// The hero the combination's mana went to; none for other args.
					Apply(value, new[] { affectedHero }, inverse);
					break;

				case Base.EffectTarget.Enemy_Squad:
					Apply(value, Game.Instance.GetEnemyOf(playerOwner).Squad, inverse);
					break;

				case Base.EffectTarget.Any_Squad:
					// Any_Squad changes both squads, the enemy's first.
					Apply(value, Game.Instance.GetEnemyOf(playerOwner).Squad, inverse);
					Apply(value, playerOwner.Squad, inverse);
					break;

				// Any other Target value changes the owner's own squad.
				default:
					Apply(value, playerOwner.Squad, inverse);
					break;
			}
		}

		private void Apply(int value, Hero[] squad, bool inverse)
		{
			for (int i = 0, l = squad.Length; i < l; i++)
			{
				// Empty slots are skipped, which also covers a null affectedHero wrapped in a
				// one-element array.
				if (squad[i] != null)
				{
					Apply(value, squad[i], inverse);
				}
			}
		}

		private void Apply(int value, Hero hero, bool inverse)
		{
			Base.ChangeDamageMultiplierEffect baseEffect = BaseEffect as Base.ChangeDamageMultiplierEffect;
			
			// IsPercent selects the percent modifiers over the flat ones, for ability damage and
			// hero damage alike.
			Modifier abilityModifier = !baseEffect.IsPercent ? hero.ModifierAbilityDamage : hero.ModifierAbilityDamagePersent;
			Modifier heroModifier = !baseEffect.IsPercent ? hero.ModifierDamage : hero.ModifierDamagePersent;

			if (value > 0)
			{
				if (baseEffect.ModifyAbilityDamage)
				{
					abilityModifier.Positive +=  !inverse ? value : -value;
				}
				if (baseEffect.ModifyHeroDamage)
				{
					heroModifier.Positive += !inverse ? value : -value;
				}
			}
			else if (value < 0)
			{
				if (baseEffect.ModifyAbilityDamage)
				{
					// Negative holds the magnitude: a value of -15 adds 15 to Negative, and the
					// inverse call subtracts 15 again.
					abilityModifier.Negative -= !inverse ? value : -value;
				}
				if (baseEffect.ModifyHeroDamage)
				{
					heroModifier.Negative -= !inverse ? value : -value;
				}
			}
			
			// args stays set, so Cancel removes the buffs that OnApply added.
			if (args != null)
			{
				if (inverse)
				{
					RemoveBuff(hero, args.Type);
				}
				else
				{
					AddBuff(hero, args.Type);
				}
			}
        }
    }
}
