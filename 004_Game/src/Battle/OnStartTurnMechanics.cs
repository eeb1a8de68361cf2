/*
 * Ability trigger that counts the turn starts of the owning hero's player and applies its effects
 * on every TurnNumber-th one.
 */
using UnityEngine;
using Local;

namespace Battle
{
    public class OnStartTurnMechanics : AbilityMechanics
    {
        private int currentTurn;
        private Base.OnStartTurnMechanics info;

        public OnStartTurnMechanics(Base.OnStartTurnMechanics info) : base(info)
        {
			this.info = info;
        }

        protected override void OnEvent(Event @event)
        {
            base.OnEvent(@event);

            if (@event.EventType != Base.AbilityMechanics.EventType.START_TURN) return;

            var turnEvent = (StartTurnEvent) @event;

            if (turnEvent.ActivePlayer != Owner.Owner) return;

            // The counter resets on a match, so TurnNumber 3 fires on turns 3, 6 and 9. A
            // TurnNumber below 1 is never reached.
            if (++currentTurn == info.TurnNumber)
            {
                currentTurn = 0;

                ApplyForEachEffect(new StartTurnArgs(Owner.Owner));
            }
        }
    }
}
