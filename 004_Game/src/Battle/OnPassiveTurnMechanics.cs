/*
 * Ability trigger that applies its effects when the opponent's turn begins, provided that during
 * the owner's turn the owning hero did not activate its active ability, collect a combination of
 * its class or destroy runes of its class.
 */
using Local;

namespace Battle
{
	public class OnPassiveTurnMechanics : AbilityMechanics
    {
        private Base.OnPassiveTurnMechanics info;
        /// <summary>
        /// Starts false, so no effects fire before the owner's first turn has begun.
        /// </summary>
        private bool isPassive;
		private Player activePlayer;
		public OnPassiveTurnMechanics(Base.OnPassiveTurnMechanics info) : base(info)
		{
			this.info = info;
		}
	
		protected override void OnEvent(Event @event)
		{
			base.OnEvent(@event);

			if (@event.EventType == Base.AbilityMechanics.EventType.ACTIVATE_ABILITY)
			{
				var activateEvent = (ActivateAbilityEvent)@event;
				if (Owner.Owner == activateEvent.Player && Owner == activateEvent.Hero && Owner.AbilityActive == activateEvent.Ability)
					isPassive = false;
				return;
			}

			if (@event.EventType == Base.AbilityMechanics.EventType.COMBINATION_COLLECTED)
			{
				var collectedEvent = (CombinationCollectedEvent)@event;
				if (collectedEvent.Color == Owner.Class && collectedEvent.Player == Owner.Owner)
					isPassive = false;
				return;
			}

			if (@event.EventType == Base.AbilityMechanics.EventType.RUNES_DESTROYED)
			{
				var destroyedEvent = (RunesDestroyedEvent)@event;
				if (destroyedEvent.Color == Owner.Class && destroyedEvent.Aggressor == Owner.Owner)
					isPassive = false;
				return;
			}

			// activePlayer tracks the last started turn, so repeated start events for the same
			// player are ignored. The start of the owner's own turn resets isPassive to true.
			if (@event.EventType == Base.AbilityMechanics.EventType.START_TURN && (@event as StartTurnEvent).ActivePlayer != activePlayer)
			{
				activePlayer = (@event as StartTurnEvent).ActivePlayer;
				if (activePlayer != Owner.Owner)
				{
					if (isPassive)
						ApplyForEachEffect(new PassiveTurnArgs());
				}
				else { isPassive = true; }
			}
		}
    }
}
