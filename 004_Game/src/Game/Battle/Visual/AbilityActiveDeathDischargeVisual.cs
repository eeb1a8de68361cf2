/*
 * Uses AbilityActiveStartFlyDamageVisual's behaviour unchanged and adds no members.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityActiveDeathDischargeVisual : AbilityActiveStartFlyDamageVisual
    {        
    }
}
