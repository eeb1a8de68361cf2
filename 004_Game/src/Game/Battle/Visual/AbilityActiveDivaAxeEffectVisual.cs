/*
 * Reuses AbilityActiveAxeEffectVisual unchanged under its own type and declares no members.
 */
namespace Game.Battle.Visual
{
	public class AbilityActiveDivaAxeEffectVisual : AbilityActiveAxeEffectVisual
	{
	}
}
