/*
 * Deals formula-based ability damage, scaled by the owner's ability damage modifiers. When reverse
 * attack is enabled, the args must be OnDamageArgs, and the owner of the first aggressor decides
 * which side takes the damage.
 */
using Match3.Mechanics;

namespace Battle
{
	//Статический урон
    [Base.ClassByType("DEAL_DAMAGE")]
    public class DealDamageEffect : Effect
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

        public override bool IsDamageEffect
        {
            get
            {
                return true;
            }
        }

        protected override bool OnApply(AbilityMechanicsArgs args)
        {
            var damage = (effect as Base.DealDamageEffect).Damage;
            int val = GetFormula(damage).ValueInt;

        	if ((effect as Base.DealDamageEffect).EnableReverseAttack)
        	{
				// Precondition: with reverse attack on, args must be OnDamageArgs with at least
				// one aggressor, or the cast or the index throws.
				OnDamageArgs damageArgs = (OnDamageArgs)args;
				// If our side dealt the triggering damage, this damage goes to the enemy;
				// otherwise the same amount hits our own side.
				if(damageArgs.Aggressor[0].Owner == playerOwner) {
					DamageEnemy(val, HealthManager.DamageType.AbilityDamage, EffectDamage.Ability);
                }
				else
				{
					DamageSelf(val, HealthManager.DamageType.AbilityDamage, EffectDamage.Ability);
				}
        	}
        	else
        	{
				DamageEnemy(val, HealthManager.DamageType.AbilityDamage, EffectDamage.Ability);
        	}
        	
            return true;
        }

    }
}
