using Match3;
using Match3.Mechanics.Common;
using Match3.Mechanics.Field;
using Match3.Mechanics.Runes;
using System;
using System.Collections.Generic;

namespace Battle
{
	//Урон за каждую руну
    [Base.ClassByType("DEAL_DAMAGE_PROPORTIONAL_TO_RUNE_AMOUNT")]
    public class DealDamageProportionalRuneAmountEffect : Effect
    {
        public override EffectType GetEffectType()
        {
            return EffectType.Other;
        }

        public override BotAdvLogic.HeroAbility BotHelperAbilityType
        {
            get
            {
                return BotAdvLogic.HeroAbility.Damage;
            }
        }

        // Эффект относится к типу "наносит урон вражеским героям" 
        public override bool IsDamageEffect
        {
            get
            {
                return true;
            }
        }

        // Список рун, уничтожаемых без реального уничтожения
        protected List<Rune> runesForFakeDestroy;

        // Получить список рун, уничтожаемых без реального уничтожения
        public List<Rune> RunesForFakeDestroy
        {
            get
            {
                return runesForFakeDestroy;
            }
        }

        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            var baseEffect = (effect as Base.DealDamageProportionalRuneAmountEffect);

            // Определить, уничтожать ли руны на поле (зависит от уровня героя)
            bool doDestroy = baseEffect.DestroyRunes && (heroOwner.Info.CurrentLevel <= baseEffect.MaxHeroLevelForRuneDestruction);

            // Only one of the two lists is made; the other stays null, depending on the mode. Both
            // are sized to the whole field.
            var destroyRunes = !doDestroy ? null : new List<Cell>(Game.Instance.Field.Width * Game.Instance.Field.Height);
            this.runesForFakeDestroy = !doDestroy ? new List<Rune>(Game.Instance.Field.Width * Game.Instance.Field.Height) : null;

            int cnt = 0;

            // Выбрать все руны типа Ranger в поле
            foreach (var cell in Game.Instance.Field.Cells)
            {
                // Only simple Ranger cells count, so bonus or special cells add no damage.
                if (cell.IsSimple && cell.Class == HeroClass.Ranger)
                {
                    cnt++;

                    // В зависимости от режима - собираем ячейки или руны
                    if (doDestroy)
                    {
                        destroyRunes.Add(cell);
                    }
                    else
                    {
                        runesForFakeDestroy.Add(cell.Rune);
                    }
                }
            }

            if (cnt > 0)
            {
                // Расчет урона (количество рун * урон за одну руну)
                int damage = Mathf.RoundToInt(GetFormula(baseEffect.DamagePerRune).Value * cnt);

                // Уничтожение рун на игровом поле
                if (doDestroy)
                {
                    var enemy = Game.Instance.GetEnemyOf(playerOwner);

                    // GodMode during destruction shows the enemy must not be hurt by the destroy
                    // itself, only by the damage below.
                    enemy.GodMode = true;

                    // Запрет добавление маны в ходе уничтожения
                    heroOwner.CanGetMana = false;

                    // Only one randomly chosen Ranger cell is destroyed, though damage counts
                    // every one; cnt matches the list size, so the index is valid.
                    Game.Instance.Field.Destroy(destroyRunes[Match3.Random.Range(0, cnt)], true, HeroClass.Ranger);

                    // Разрешение добавления маны
                    heroOwner.CanGetMana = true;

                    enemy.GodMode = false;

                    // Запустить обвалы
                    Game.Instance.Avalanche();
                }
                
                // Наносим результирующий урон
                if (damage > 0)
                {
                    DamageEnemy(damage, HealthManager.DamageType.AbilityDamage, EffectDamage.Ability);
                }

                return true;
            }

            // With no Ranger runes, no damage is dealt and the effect reports it was not applied.
            return false;
        }
    }
}
