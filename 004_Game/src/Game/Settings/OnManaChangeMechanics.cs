/*
 * Mechanics bound to ON_MANA_CHANGE with no settings beyond the base.
 */
namespace Game.Settings
{
	[ClassByType("ON_MANA_CHANGE")]
	public class OnManaChangeMechanics : AbilityMechanics
	{
	}
}
