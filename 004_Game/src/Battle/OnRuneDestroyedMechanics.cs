/*
 * Ability trigger that applies its effects, with the destroyed amount, whenever runes of exactly
 * the configured color are destroyed, by either player.
 */
using UnityEngine;
using Local;

namespace Battle
{
    public class OnRuneDestroyedMechanics : AbilityMechanics
    {
        private Base.OnRuneDestroyedMechanics info;

        public OnRuneDestroyedMechanics(Base.OnRuneDestroyedMechanics info) : base(info)
        {
            this.info = info;
        }

        protected override void OnEvent(Event @event)
        {
            base.OnEvent(@event);

            if (@event.EventType != Base.AbilityMechanics.EventType.RUNES_DESTROYED) return;

            var runesDestroyedEvent = (RunesDestroyedEvent) @event;

            // There is no All wildcard here, unlike in the combination triggers.
            if (info.Color != runesDestroyedEvent.Color) return;

            ApplyForEachEffect(new RunesDestroyedArgs(info.Color, runesDestroyedEvent.Amount));
        }
    }
}
