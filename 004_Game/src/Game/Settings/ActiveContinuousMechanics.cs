/*
 * Base for continuous mechanics: inherits mana cost and cooldown, and adds a duration and a
 * triggering event.
 */
using Game.Common;
using Match3.Common;

namespace Game.Settings
{
	public abstract class ActiveContinuousMechanics : OnActivateInstantAbilityMechanics
	{
		#region Properties
		public int Duration => duration;

		/// <summary>
		/// Virtual so subclasses can pin the event regardless of the configured eventType.
		/// </summary>
		public virtual EventType Event => eventType;
		#endregion //Properties

		private int duration;
		private EventType eventType;
	}
}
