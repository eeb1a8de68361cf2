/*
 * Adds a flat or percent bonus or penalty to ability damage and/or hero damage for the heroes
 * picked by the Target setting, and removes that same amount on Cancel. OnApply works out the
 * value, and the protected Apply spreads it over the owner, the affected hero or whole squads. The
 * per-hero Apply writes the modifiers and records the value in additionalDamagePercents, which
 * Cancel replays with inverse set.
 */
using System;
using Game.Settings;
using Match3.Runes;
using Game.Common;

namespace Game.Battle
{
	[Settings.ClassByType("CHANGE_DAMAGE_MULTIPLIER")]
	public class ChangeDamageMultiplierEffect : Effect
	{
		private OnActivateAbilityArgs args;
		private int additionalDamagePercents;
		private Hero affectedHero;

		public override EffectType GetEffectType()
		{
			return additionalDamagePercents > 0 ? EffectType.AttackPositive : additionalDamagePercents < 0 ? EffectType.AttackNegative : EffectType.Other;
		}

		/// <summary>
		/// Bots get Unknown for per-target effects and for a zero formula; otherwise the formula's
		/// sign decides between buff and debuff.
		/// </summary>
		public override BotAdvLogic.HeroAbility BotHelperAbilityType
		{
			get
			{
				var ch = (Settings.ChangeDamageMultiplierEffect)effect;
				if (ch.Target == Settings.EffectTarget.Target || ch.Target == Settings.EffectTarget.Affected_Hero)
				{
					return BotAdvLogic.HeroAbility.Unknown;
				}

				Settings.FormulaSettings formulSettings = ch.Multiplier;
				int value = GetFormula(formulSettings).ValueInt;

				if (value == 0)
				{
					return BotAdvLogic.HeroAbility.Unknown;
				}

				return value < 0 ? BotAdvLogic.HeroAbility.DamageDebuff : BotAdvLogic.HeroAbility.DamageBuff;
			}
		}

		protected override bool OnApply(AbilityMechanicsArgs args)
		{
			this.args = args as OnActivateAbilityArgs;
			var member = args as ActiveContinuousOncePerMemberCombinationArgs;
			affectedHero = member == null ? null : member.Hero;

			var formulSettings = ((Settings.ChangeDamageMultiplierEffect)effect).Multiplier;

			// With activation mechanics, a nonzero LastValue from an earlier application is reused
			// instead of the formula. That value is passed through MultiplyValue and saved back.
			// Without mechanics, the raw formula value is used.
			var mechanics = this.args == null ? null : this.args.Mechanics;
			var lastValue = mechanics == null ? 0 : mechanics.LastValue;

			if (mechanics != null)
			{
				additionalDamagePercents = lastValue == 0 ? GetFormula(formulSettings).ValueInt : lastValue;
				additionalDamagePercents = MultiplyValue(additionalDamagePercents, false);
				mechanics.LastValue = additionalDamagePercents;
			}
			else
			{
				additionalDamagePercents = GetFormula(formulSettings).ValueInt;
			}

			Apply(additionalDamagePercents, false);
			return true;
		}

		public override void Cancel()
		{
			base.Cancel();
			if (additionalDamagePercents != 0)
			{
				Apply(additionalDamagePercents, true);
				additionalDamagePercents = 0;
			}
		}

		protected void Apply(int value, bool inverse)
		{
			switch (((Settings.ChangeDamageMultiplierEffect)effect).Target)
			{
			case EffectTarget.Owner: Apply(value, heroOwner, inverse); break;
			// Affected_Hero uses the hero from ActiveContinuousOncePerMemberCombinationArgs; for
			// any other payload type that hero is null, and the squad loop skips it.
			case EffectTarget.Affected_Hero: Apply(value, new[] { affectedHero }, inverse); break;
			case EffectTarget.Enemy_Squad: Apply(value, SingletonBehaviour<Session>.Instance.GetEnemyOf(playerOwner).Squad, inverse); break;
			// Any_Squad applies the same value to both sides.
			case EffectTarget.Any_Squad: 
				Apply(value, SingletonBehaviour<Session>.Instance.GetEnemyOf(playerOwner).Squad, inverse); 
				Apply(value, playerOwner.Squad, inverse); 
				break;
			default: Apply(value, playerOwner.Squad, inverse); break;
			}
		}

		private void Apply(int value, Hero[] squad, bool inverse)
		{
			for (int i = 0, cnt = squad.Length; i < cnt; ++i)
			{
				if (squad[i] != null)
				{
					Apply(value, squad[i], inverse);
				}
			}
		}


		private void Apply(int value, Hero hero, bool inverse)
		{
			var ch = (Settings.ChangeDamageMultiplierEffect)BaseEffect;
			// IsPercent selects the percent modifiers over the flat ones, for both kinds of
			// damage.
			Modifier abillityDamageModifier = ch.IsPercent ? hero.ModifierAbilityDamagePersent : hero.ModifierAbilityDamage;
			Modifier heroDamageModifier = ch.IsPercent ? hero.ModifierDamagePersent : hero.ModifierDamage;

			if (value > 0)
			{
				if (ch.ModifyAbilityDamage)
				{
					// The value goes through FitToLimit with the battle coefficient limit only
					// when adding; removal subtracts the already fitted amount unchanged.
					if (!inverse)
					{
						int coeff = SingletonBehaviour<Settings.BattleCoeffs>.Instance.AttackPositiveLimit;
						value = FitToLimit(value, abillityDamageModifier, false, coeff);
					}
					abillityDamageModifier.Positive += inverse ? -value : value;
				}
				if (ch.ModifyHeroDamage)
				{
					heroDamageModifier.Positive += inverse ? -value : value;
				}
			}
			else if (value < 0)
			{
				if (ch.ModifyAbilityDamage)
				{
					if (!inverse)
					{
						int coeff = SingletonBehaviour<Settings.BattleCoeffs>.Instance.AttackNegativeLimit;
						// A negative value is fitted as a positive and negated back. Negative then
						// grows by its magnitude: -20 adds 20, and the inverse call later
						// subtracts 20.
						value = -FitToLimit(-value, abillityDamageModifier, true, coeff);
					}
					abillityDamageModifier.Negative -= inverse ? -value : value;
				}
				if (ch.ModifyHeroDamage)
				{
					heroDamageModifier.Negative -= inverse ? -value : value;
				}
			}

			// The fitted value becomes the amount Cancel will undo; when several heroes are
			// processed, the last hero's fitted value is the one kept.
			if (!inverse)
			{
				additionalDamagePercents = value;
				var mechanics = args == null ? null : this.args.Mechanics;
				if (mechanics != null)
				{
					mechanics.LastValue = additionalDamagePercents;
				}
			}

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
