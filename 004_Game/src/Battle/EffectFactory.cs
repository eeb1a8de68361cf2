/*
 * Builds battle Effect instances from base effect data. Each base effect's EffectType string
 * selects a registered Effect subclass, which is created through its parameterless constructor and
 * then initialized with the hero, player and mechanics. GetEffects keeps array positions and
 * leaves null where a type is unknown.
 */
using System.Collections.Generic;
using System;

namespace Battle
{
    public static class EffectFactory
    {
        /// <summary>
        /// Filled once during static initialization; its keys are the EffectType strings matched in
        /// GetEffect.
        /// </summary>
        private static Dictionary<string, Type> effectTypesById = Base.ClassByTypeAttribute.GetEffectInherits(typeof(Effect));

        public static Effect[] GetEffects(Base.Effect[] baseEffects, Hero hero, Player playerOwner, AbilityMechanics ability)
        {
            Effect[] effects = new Effect[baseEffects.Length];

            for (int i = 0; i < effects.Length; i++)
            {
                effects[i] = GetEffect(baseEffects[i], hero, playerOwner, ability);
            }

            return effects;
        }

        public static Effect GetEffect(Base.Effect baseEffect, Hero hero, Player playerOwner,
            AbilityMechanics ability)
        {
            if (effectTypesById.ContainsKey(baseEffect.EffectType))
            {
                return CreateEffect(effectTypesById[baseEffect.EffectType], baseEffect, hero, playerOwner, ability);
            }
            else
            {
                Match3.Debug.LogWarning("Попытка создать эффект не удалась id:" + baseEffect.Id);

                return null;
            }
        }

        private static Effect CreateEffect(Type type, Base.Effect baseEffect, Hero hero, Player playerOwner,
            AbilityMechanics ability)
        {
            // Requires a public parameterless constructor; Initialize runs before the effect is
            // returned, so callers get it ready to apply.
            Effect effect = Activator.CreateInstance(type) as Effect;
            effect.Initialize(baseEffect, hero, playerOwner, ability);

            return effect;
        }
    }
}
