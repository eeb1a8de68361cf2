/*
 * Event sent when the player's or enemy's turn ends, carrying that player.
 */
namespace Game.Battle
{
	public class FinishTurnEvent : Event
	{
		private Player player;
		public Player Player { get { return player; } }

		public FinishTurnEvent(Player player) : 
			base(global::Game.Settings.AbilityMechanics.EventType.FINISH_TURN)
		{
			this.player = player;
		}

		/// <summary>
		/// Returns true whatever player is passed.
		/// </summary>
		public bool WasPassiveDuringThisTurn(Player player)
		{
			return true;
		}
	}
}
