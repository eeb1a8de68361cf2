/*
 * Deals bleeding damage to the enemy side. OnApply accepts only BleedingInjuryArgs and returns
 * false for any other args, so Effect.Apply raises no activation event unless it is forced.
 * Default-damage args deal the base effect's formula damage, scaled by the owner's ability damage
 * modifiers. Other args deal their previous damage again, scaled by the periodic modifiers
 * instead.
 */
using Match3.Mechanics;

namespace Battle
{
    // логика для эффекта кровотечение
    [Base.ClassByType("BLEEDING")]
    public class BleedingEffect : Effect
    {
        public override bool IsDamageEffect
        {
            get
            {
                return true;
            }
        }

        public override EffectType GetEffectType()
        {
            return EffectType.Other;
        }

        public override BotAdvLogic.HeroAbility BotHelperAbilityType
        {
            get
            {
                return BotAdvLogic.HeroAbility.Bleeding;
            }
        }

        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            if (!(args is BleedingInjuryArgs))
            {
                return false;
            }

            var bleedingArgs = (BleedingInjuryArgs)args;
            if (bleedingArgs.UseDefaultDamage)
            {
                DamageEnemy(GetFormula((effect as Base.BleedingEffect).Damage).ValueInt, HealthManager.DamageType.AbilityDamage, EffectDamage.Ability);
            }
            else
            {
                // PreviousDamage is scaled by the owner's periodic modifiers here, then sent
                // through DamageEnemyImmutable, which passes false where DamageEnemy passes true.
                DamageEnemyImmutable(ModifyPeriodicDamageValue(bleedingArgs.PreviousDamage), HealthManager.DamageType.BaseDamage);
            }

            return true;
        }
    }
}
