/*
 * Ability trigger that applies its effects whenever the owning hero's mana differs from the value
 * seen at its last trigger, passing current, previous and maximum mana.
 */
using System;
using UnityEngine;
using Local;

namespace Battle
{
    public class OnManaChangeMechanics : AbilityMechanics
    {
        private Base.OnManaChangeMechanics info;
        /// <summary>
        /// Starts at Int32.MaxValue, so the first mana event fires and reports that as the previous
        /// value. It is updated only after the effects run.
        /// </summary>
        private int lastValue = Int32.MaxValue;

        public OnManaChangeMechanics(Base.OnManaChangeMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void OnEvent(Event @event)
        {
            if (@event.EventType != Base.AbilityMechanics.EventType.MANA_CHANGED) return;

            var changedEvent = (ManaChangedEvent) @event;

            if (changedEvent.Owner != Owner) return;

            if (Owner.Mana == lastValue) return;

            var args = new ManaChangeArgs(Owner, Owner.Mana, lastValue, Owner.ManaMax);

            ApplyForEachEffect(args);

            lastValue = Owner.Mana;
        }
    }
}
