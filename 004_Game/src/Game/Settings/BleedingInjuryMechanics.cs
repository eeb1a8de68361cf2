/*
 * Continuous mechanics bound to BLEEDING_INJURY, with OnMyTurn defaulting to true.
 */
namespace Game.Settings
{
	[ClassByType("BLEEDING_INJURY")]
	public class BleedingInjuryMechanics : ActiveContinuousMechanics
	{
		#region Public properties

		public bool OnMyTurn => onMyTurn;

		#endregion // Public properties

		#region Private members

		private bool onMyTurn = true;

		#endregion // Private members
	}
}
