/*
 * Declares trigger-style mechanics for active ability use, battle start, damage and item
 * equipping. None of them overrides ManaCost, so all report IsActive as false.
 * OnActiveAbilityUsedMechanics reuses the EffectTarget enum nested in OnDamageMechanics, so a
 * change to that enum affects both classes.
 */
using System;
using Match3.Mechanics.Common;

namespace Base
{
    [ClassByType("ON_ACTIVE_ABILITY_USED")]
    [Serializable]
    public class OnActiveAbilityUsedMechanics : AbilityMechanics
    {
        /// <summary>
        /// Typed as OnDamageMechanics.EffectTarget, so it defaults to OWNER (0). OnDamageMechanics
        /// instead sets its own target default to ENEMY_SQUAD.
        /// </summary>
        private OnDamageMechanics.EffectTarget abilityUsedBy;
        private int duration;

        public OnDamageMechanics.EffectTarget AbilityUsedBy
        {
            get { return abilityUsedBy; }
        }

        public int Duration
        {
            get { return duration; }
        }
    }

    [ClassByType("ON_BATTLE_START")]
    [Serializable]
    public class OnBattleStartMechanics : AbilityMechanics
    {}

    [ClassByType("ON_DAMAGE")]
    [Serializable]
    public class OnDamageMechanics : AbilityMechanics
    {
        public enum DamageCause
        {
            COMBINATION,
            ABILITY,
            ANY,
            WEAPON
        }

        public enum EffectTarget
        {
            OWNER,    // 0.
            MY_SQUAD, // 1.
            ENEMY_SQUAD,
        }

        /// <summary>
        /// Sentinel for maxDurability. The value -1 stays in place unless a value is configured, so
        /// readers of MaxDurability must treat -1 as not set rather than as a bound.
        /// </summary>
        private const int UNDEFINED = -1;

        private FormulaSettings damage;
        private EffectTarget target = EffectTarget.ENEMY_SQUAD;
        /// <summary>
        /// Other defaults: damage cause ABILITY, minMana 0, and damage null until a formula is
        /// assigned.
        /// </summary>
        private DamageCause cause = DamageCause.ABILITY;
        private HeroClass color;
        private int minMana;
        private int maxDurability = UNDEFINED;

        public FormulaSettings Damage
        {
            get { return damage; }
        }

        public EffectTarget Target
        {
            get { return target; }
        }

        public DamageCause Cause
        {
            get { return cause; }
        }

        public HeroClass Color
        {
            get { return color; }
        }

        public int MinMana
        {
            get { return minMana; }
        }

        public int MaxDurability
        {
            get { return maxDurability; }
        }
    }

    [ClassByType("ON_ITEM_EQUIPPED")]
    [Serializable]
    public class OnItemEquippedMechanics : AbilityMechanics
    {
        private ItemSettings item;

        public ItemSettings Item
        {
            get { return item; }
        }
    }
}
