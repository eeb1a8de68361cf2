/*
 * Uses AbilityActiveStartFlyDamageVisual's behaviour unchanged and adds no members.
 */
namespace Game.Battle.Visual
{
	public class AbilityActiveDwarfHammerVisual : AbilityActiveStartFlyDamageVisual
    {        
    }
}
