/*
 * Ability trigger that checks, after base handling of any event, whether the owner's health ratio
 * meets the configured comparison, and applies its effects if it does.
 */
using UnityEngine;
using Local;

namespace Battle
{
    public class OnHpLevelMechanics : AbilityMechanics
    {
        private Base.OnHpLevelMechanics info;

        public OnHpLevelMechanics(Base.OnHpLevelMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void OnEvent(Event @event)
        {
            base.OnEvent(@event);

            // There is no edge tracking, so while the condition holds, the effects are applied
            // again on every event of any type.
            if (HealthCondition)
                ApplyForEachEffect(new HpLevelArgs(Owner.Owner, CurrentHpLevel));
        }

        /// <summary>
        /// This is a fraction, not a percentage: 30 of 120 HP gives 0.25, which is compared
        /// unscaled with HealthPercent. A HealthMax of zero yields NaN or infinity.
        /// </summary>
        private double CurrentHpLevel { get { return (double)Owner.Owner.Health / Owner.Owner.HealthMax; } }

        private bool HealthCondition
        {
            get
            {
                var level = CurrentHpLevel;

                switch (info.HealthLevelType)
                {
                    case Base.AbilityMechanics.CompareType.LESS:
                        return level < info.HealthPercent;
                    case Base.AbilityMechanics.CompareType.LESS_OR_EQUAL:
                        return level <= info.HealthPercent;
                    case Base.AbilityMechanics.CompareType.GREATER:
                        return level > info.HealthPercent;
                    case Base.AbilityMechanics.CompareType.GREATER_OR_EQUAL:
                        return level >= info.HealthPercent;
                }
                // A comparison type not listed here never triggers.
                return false;
            }
        }
    }
}
