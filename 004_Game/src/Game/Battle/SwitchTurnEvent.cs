/*
 * Event carrying the player passed to AbilityEvents.SwitchTurn.
 */
namespace Game.Battle
{
	public sealed class SwitchTurnEvent : Event
	{
		public Player Player { get; private set; }

		public SwitchTurnEvent (Player player) : 
			base (global::Game.Settings.AbilityMechanics.EventType.SWITCH_TURN)
		{
			Player = player;
		}
	}
}
