/*
 * Event giving how many runes of one class were destroyed. It is sent after each combination and
 * once per class found in a board destruction, always crediting the active player.
 */
using Match3.Common;

namespace Game.Battle
{
	public class RunesDestroyedEvent : Event
	{
		private Player aggressor;
		private HeroClass color;
		private int amount;

		public Player Aggressor { get { return aggressor; } }
		public HeroClass Color { get { return color; } }
		public int Amount { get { return amount; } }

		public RunesDestroyedEvent(Player aggressor, HeroClass color, int amount) :
			base(global::Game.Settings.AbilityMechanics.EventType.RUNES_DESTROYED)
		{
			this.aggressor = aggressor;
			this.color = color;
			this.amount = amount;
		}
	}
}
