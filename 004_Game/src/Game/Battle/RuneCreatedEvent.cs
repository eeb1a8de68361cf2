/*
 * Event sent when a created rune sits in a bonus or super cell, carrying that rune.
 */
using Match3.Runes;

namespace Game.Battle
{
	public class RuneCreatedEvent : Event
	{
		private Rune rune;
		public Rune Rune { get { return rune; } }

		public RuneCreatedEvent(Rune rune) : 
			base(global::Game.Settings.AbilityMechanics.EventType.RUNE_CREATED)
		{
			this.rune = rune;
		}
	}
}
