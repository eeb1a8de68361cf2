/*
 * Passive-ability visual that adds nothing to AbilityVisual.
 */
using UnityEngine;

namespace Battle.Visual
{
	public class AbilityPassiveVisual : AbilityVisual
	{	
	}
}
