/*
 * Continuous mechanics with a hero class color whose event is always DEAL_DAMAGE, ignoring any
 * configured event.
 */
using Match3.Common;

namespace Game.Settings
{
	[ClassByType("ACTIVE_CONTINUOUS_ON_COMBINATION_DAMAGE")]
	public class ActiveContinuousOnCombinationDamageMechanics : ActiveContinuousMechanics
	{
		#region Public properties

		public HeroClass Color => color;
		public override EventType Event => EventType.DEAL_DAMAGE;

		#endregion // Public properties

		private HeroClass color;
	}
}
