/*
 * Adds no members; all behaviour comes from AbilityVisual.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityPassiveVisual : AbilityVisual
	{
	}
}
