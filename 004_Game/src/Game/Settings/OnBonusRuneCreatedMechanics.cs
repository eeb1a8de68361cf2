/*
 * Mechanics bound to ON_BONUS_RUNE_CREATED, configured with an array of rune types.
 */
namespace Game.Settings
{
	[ClassByType("ON_BONUS_RUNE_CREATED")]
	public class OnBonusRuneCreatedMechanics : AbilityMechanics
	{
		public RuneType[] Types => types;

		private RuneType[] types;
	}
}
