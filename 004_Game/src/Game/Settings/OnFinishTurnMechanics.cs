/*
 * Mechanics bound to ON_FINISH_TURN with no settings beyond the base.
 */
namespace Game.Settings
{
	[ClassByType("ON_FINISH_TURN")]
	public class OnFinishTurnMechanics : AbilityMechanics
	{
	}
}
