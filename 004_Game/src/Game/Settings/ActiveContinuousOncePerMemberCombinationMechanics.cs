/*
 * Continuous mechanics whose event is always COMBINATION_COLLECTED, ignoring the configured event.
 */
using Game.Common;

namespace Game.Settings
{
	[ClassByType("ACTIVE_CONTINUOUS_ONCE_PER_COMBINATION_EFFECT")]
	public class ActiveContinuousOncePerMemberCombinationMechanics : ActiveContinuousMechanics
	{
		#region Public properties

		public bool OnlyOwnerCombo => onlyOwnerCombo;
		public bool Handmade => handmade;
		public override EventType Event => EventType.COMBINATION_COLLECTED;
		#endregion // Public properties

		#region Private fields

		/// <summary>
		/// Defaults when not configured: Handmade false, OnlyOwnerCombo true.
		/// </summary>
		private bool handmade;
		private bool onlyOwnerCombo = true;
		#endregion // Private fields
	}
}
