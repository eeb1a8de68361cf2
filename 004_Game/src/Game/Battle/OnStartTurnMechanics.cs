/*
 * Counts the starts of the owner's player's turns and applies the effects with StartTurnArgs on
 * every TurnNumber-th one, then resets the count.
 */
using Match3.Common;

using Game.Common;
using Game.Settings;

namespace Game.Battle
{
	public class OnStartTurnMechanics : AbilityMechanics
	{
		private Game.Settings.OnStartTurnMechanics	info;
		private int					currentTurn;



		public OnStartTurnMechanics(Game.Settings.OnStartTurnMechanics info) : base (info)
		{
			this.info = info;
		}



		protected override void OnEvent (Event _event)
		{
			base.OnEvent (_event);
			if (_event.EventType != Game.Settings.AbilityMechanics.EventType.START_TURN)
				return;

			StartTurnEvent startTurnEvent = (StartTurnEvent)_event;

			if (startTurnEvent.ActivePlayer != Owner.Owner) return;

			// With TurnNumber 3, it fires on the owner's 3rd, 6th, 9th turn and so on. A
			// TurnNumber of 0 or less never matches, because the count is at least 1 here.
			if (++currentTurn != info.TurnNumber)
				return;
			
			currentTurn = 0;
			ApplyForEachEffect ( new StartTurnArgs (Owner.Owner) );
		}
	}
}
