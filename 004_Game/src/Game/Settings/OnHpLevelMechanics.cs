/*
 * Mechanics holding a health percent and a comparison that defaults to GREATER_OR_EQUAL.
 */
namespace Game.Settings
{
	[ClassByType("ON_HP_LEVEL")]
	public class OnHpLevelMechanics : AbilityMechanics
	{
		public double HealthPercent => hpPercent;
		public CompareType HealthLevelType => hpLevelType;

		private double hpPercent;
		private CompareType hpLevelType = CompareType.GREATER_OR_EQUAL;
	}
}
