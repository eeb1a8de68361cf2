/*
 * Deals damage in proportion to the number of simple Ranger-class runes on the field, and can
 * destroy one of them. It scans every cell once, counting matches. When real destruction is
 * allowed it collects the matching cells; otherwise it collects their runes into
 * RunesForFakeDestroy for other code to read.
 */
using UnityEngine;
using Match3.Runes;
using Match3.Field;
using System.Collections.Generic;
using Match3.Common;

namespace Game.Battle
{
	[Settings.ClassByType("DEAL_DAMAGE_PROPORTIONAL_TO_RUNE_AMOUNT")]
	public class DealDamageProportionalRuneAmountEffect : Effect
	{
		protected List<Rune> runesForFakeDestroy;

		public DealDamageProportionalRuneAmountEffect()
		{

		}

		public override EffectType GetEffectType()
		{
			return EffectType.Other;
		}

		public override BotAdvLogic.HeroAbility BotHelperAbilityType { get { return BotAdvLogic.HeroAbility.Damage; } }

		public override bool IsDamageEffect { get { return true; } }

		public List<Rune> RunesForFakeDestroy { get { return runesForFakeDestroy; } }

		protected override bool OnApply(AbilityMechanicsArgs args)
		{
			var runeAmountEffect = (Settings.DealDamageProportionalRuneAmountEffect)this.effect;

			// Destruction needs the settings flag and an owner level no higher than
			// MaxHeroLevelForRuneDestruction. Afterwards exactly one of cells and
			// runesForFakeDestroy is non-null, each sized for the whole field.
			bool destroyRunes = runeAmountEffect.DestroyRunes && !(heroOwner.Info.CurrentLevel > runeAmountEffect.MaxHeroLevelForRuneDestruction);

			var cells = destroyRunes ? 
				new List<Cell>(SingletonBehaviour<Session>.Instance.Field.Width * SingletonBehaviour<Session>.Instance.Field.Height) :
				null;
			runesForFakeDestroy = destroyRunes ? null : 
				new List<Rune>(SingletonBehaviour<Session>.Instance.Field.Width * SingletonBehaviour<Session>.Instance.Field.Height);
			int count = 0;

            foreach (var cell in SingletonBehaviour<Session>.Instance.Field.Cells)
			{
				if (cell.IsSimple)
				{
					if (cell.Class == HeroClass.Ranger)
					{
						count++;
					    if (destroyRunes)
					    {
					        cells.Add(cell);
					    }
					    else
					    {
                            runesForFakeDestroy.Add(cell.Rune);
					    }
					}
				}
			}

			if (count > 0)
			{
				// Damage is the per-rune formula value times the count, rounded: 2.4 per rune with
				// 3 runes gives 7.
				int dmg = Mathf.RoundToInt(GetFormula(runeAmountEffect.DamagePerRune).Value * count);

				if (destroyRunes)
				{
					Player player = SingletonBehaviour<Session>.Instance.GetEnemyOf(playerOwner);
					// During the single random destruction the enemy is put in GodMode and the
					// owner cannot gain mana; both are restored before Avalanche is called.
					player.GodMode = true;

					heroOwner.CanGetMana = false;
					SingletonBehaviour<Session>.Instance.Field.Destroy(cells[Match3.Random.Range(0, count)], true, HeroClass.Ranger);
					heroOwner.CanGetMana = true;

					player.GodMode = false;
					SingletonBehaviour<Session>.Instance.Avalanche();
				}

				if (dmg > 0)
				{
					DamageEnemy(dmg, HealthManager.DamageType.AbilityDamage, EffectDamage.Ability);
				}

				return true;
			}
			else
			{
				// With no matching runes, no damage is dealt and the result is false.
				return false;
			}
		}
	}
}
