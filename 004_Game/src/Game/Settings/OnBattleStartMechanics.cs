/*
 * Mechanics bound to ON_BATTLE_START with no settings beyond the base.
 */
namespace Game.Settings
{
	[ClassByType("ON_BATTLE_START")]
	public class OnBattleStartMechanics : AbilityMechanics
	{
	}
}
