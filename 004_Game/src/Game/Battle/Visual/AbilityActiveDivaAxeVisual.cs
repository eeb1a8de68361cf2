/*
 * Reuses AbilityActiveAxeVisual unchanged under its own type and declares no members.
 */
namespace Game.Battle.Visual
{
	public class AbilityActiveDivaAxeVisual : AbilityActiveAxeVisual
	{
	}
}
