/*
 * Continuous mechanics whose event is always START_TURN.
 */
using Game.Common;

namespace Game.Settings
{
	[ClassByType("ACTIVE_CONTINUOUS_ON_START")]
	public class ActiveContinuousOnTurnStartMechanics : ActiveContinuousMechanics
	{
		#region Public properties

		public bool OnMyTurn => onMyTurn;
		public bool ApplyEffectsOnActivation => applyEffectsOnActivation;
		public override EventType Event => EventType.START_TURN;

		#endregion // Public properties

		#region Private members

		/// <summary>
		/// Both flags default to true when the configuration leaves them out.
		/// </summary>
		private bool onMyTurn = true;
		private bool applyEffectsOnActivation = true;
		#endregion // Private members
	}
}
