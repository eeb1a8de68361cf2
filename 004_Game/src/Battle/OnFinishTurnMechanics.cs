/*
 * Ability trigger that applies its effects, with empty args, when the owning hero's player
 * finishes a turn; the end of the opponent's turn is ignored.
 */
using UnityEngine;
using Local;

namespace Battle
{
    public class OnFinishTurnMechanics : AbilityMechanics
	{
		private Base.OnFinishTurnMechanics info;
		public OnFinishTurnMechanics(Base.OnFinishTurnMechanics info) : base(info)
		{
			this.info = info;
		}

		protected override void OnEvent(Event @event)
		{
			base.OnEvent(@event);
		
			if (@event.EventType != Base.AbilityMechanics.EventType.FINISH_TURN) return;
		
			var turnEvent = (FinishTurnEvent)@event;
			if (turnEvent.Player != Owner.Owner) return;
		
			ApplyForEachEffect(new FinishTurnArgs());
		}
    }
}
