/*
 * Base for battle events; EventType decides how AbilityEvents.Send orders delivery.
 */
namespace Game.Battle
{
	public abstract class Event
	{
		private global::Game.Settings.AbilityMechanics.EventType eventType = global::Game.Settings.AbilityMechanics.EventType.START_TURN;
		public global::Game.Settings.AbilityMechanics.EventType EventType { get { return eventType; } }

		public Event(global::Game.Settings.AbilityMechanics.EventType eventType)
		{
			this.eventType = eventType;
		}
	}
}
