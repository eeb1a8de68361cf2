/*
 * Mechanics bound to ON_PASSIVE_TURN with no settings beyond the base.
 */
namespace Game.Settings
{
	[ClassByType("ON_PASSIVE_TURN")]
	public class OnPassiveTurnMechanics : AbilityMechanics
	{
	}
}
