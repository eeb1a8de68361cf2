/*
 * Continuous mechanics bound to ACTIVE_CONTINUOUS_EFFECT, adding an IsNegative flag.
 */
namespace Game.Settings
{
	[ClassByType("ACTIVE_CONTINUOUS_EFFECT")]
	public class ActiveContinuousEffectMechanics : ActiveContinuousMechanics
	{
		#region Properties

		public bool IsNegative => isNegative;

		#endregion // Properties

		private bool isNegative;
	}
}
