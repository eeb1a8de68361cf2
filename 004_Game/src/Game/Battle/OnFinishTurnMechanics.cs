/*
 * Applies the effects with FinishTurnArgs when a FINISH_TURN event belongs to the owner's player;
 * the end of any other player's turn is ignored.
 */
using Match3.Common;

using Game.Common;
using Game.Settings;

namespace Game.Battle
{
	public class OnFinishTurnMechanics : AbilityMechanics
	{
		private Game.Settings.OnFinishTurnMechanics	info;



		public OnFinishTurnMechanics(Game.Settings.OnFinishTurnMechanics info) : base (info)
		{
			this.info = info;
		}



		protected override void OnEvent (Event _event)
		{
			base.OnEvent (_event);
			if (_event.EventType != Game.Settings.AbilityMechanics.EventType.FINISH_TURN)
				return;

			FinishTurnEvent finishTurnEvent = (FinishTurnEvent)_event;

			if (finishTurnEvent.Player != Owner.Owner) return;

			ApplyForEachEffect ( new FinishTurnArgs() );
		}
	}
}
