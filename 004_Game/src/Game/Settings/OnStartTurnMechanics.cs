/*
 * Mechanics bound to ON_START_TURN, holding a configured turn number.
 */
namespace Game.Settings
{
	[ClassByType("ON_START_TURN")]
	public class OnStartTurnMechanics : AbilityMechanics
	{
		public int TurnNumber => turnNumber;

		#region Private members

		private int turnNumber;
		#endregion //Private members
	}
}
