/*
 * Event sent when a turn starts, carrying the session's player or enemy whose turn it is.
 */
namespace Game.Battle
{
	public class StartTurnEvent : Event
	{
		private Player activePlayer;

		public Player ActivePlayer { get { return activePlayer; } }

		public StartTurnEvent(Player activePlayer) :
			base(global::Game.Settings.AbilityMechanics.EventType.START_TURN)
		{
			this.activePlayer = activePlayer;
		}
	}
}
