/*
 * Ability trigger keyed to a mana threshold that is a percentage of the owning hero's maximum
 * mana, with the percentage read from a formula on every mana change of the owner. Effects are
 * applied when mana rises to the threshold and cancelled when it drops below it.
 */
using UnityEngine;
using Local;

namespace Battle
{
    public class OnManaPercentMechanics : AbilityMechanics
    {
        private Base.OnManaPercentMechanics info;
        /// <summary>
        /// Starts false, so nothing happens until mana first reaches the threshold.
        /// </summary>
        private bool manaLevelWasReached;

        public OnManaPercentMechanics(Base.OnManaPercentMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void OnEvent(Event @event)
        {
            if (@event.EventType != Base.AbilityMechanics.EventType.MANA_CHANGED) return;

            var changedEvent = (ManaChangedEvent) @event;

            if (changedEvent.Owner != Owner) return;

            var maxManaFormula = FormulaManager.GetFormula(info.ManaPercent, Owner.Info, Owner, null, null, item);

            var levelPercent = maxManaFormula.Value;

            // With ManaMax 80 and a formula value of 50, the threshold is 40.0, and mana 40 counts
            // as reached.
            var maxManaReached = Owner.Mana >= (double)Owner.ManaMax * levelPercent / 100;

            if (maxManaReached == manaLevelWasReached)
                return;

            manaLevelWasReached = maxManaReached;

            if (maxManaReached)
            {
                var args = new ManaPercentArgs(Owner, Owner.Mana, Owner.ManaMax, maxManaReached);

                ApplyForEachEffect(args);
            }
            else
            {
                foreach (var effect in Effects)
                    effect.Cancel();
            }

        }
    }
}
