/*
 * Rune-count mechanics settings; unless configured, the comparison is GREATER_OR_EQUAL against an
 * Amount of 0, on ACTIVATE_ABILITY, for MY_PLAYER.
 */
using Match3.Common;

namespace Game.Settings
{
	[ClassByType("COUNT_RUNES")]
	public class CountRunesOnFieldMechanics : AbilityMechanics
	{
		public int Amount => amount;
		public HeroClass RuneColor => runeColor;
		public RuneType Rune => runeType;
		public CompareType Compare => compareType;
		public EventType Event => eventType;
		public Collector ActivePlayer => activePlayer;

		private int amount = 0;
		private HeroClass runeColor;
		private RuneType runeType;
		private CompareType compareType = CompareType.GREATER_OR_EQUAL;
		private EventType eventType = EventType.ACTIVATE_ABILITY;
		private Collector activePlayer = Collector.MY_PLAYER;
	}
}
