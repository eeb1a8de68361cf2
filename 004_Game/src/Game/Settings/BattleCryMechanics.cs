/*
 * Continuous mechanics bound to BATTLE_CRY, adding nothing beyond its base.
 */
namespace Game.Settings
{
	[ClassByType("BATTLE_CRY")]
	public class BattleCryMechanics : ActiveContinuousMechanics
	{
	}
}
