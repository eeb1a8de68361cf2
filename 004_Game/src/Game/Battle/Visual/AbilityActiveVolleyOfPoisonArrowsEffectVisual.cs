/*
 * Adds no members; behaves as AbilityActiveVolleyOfArrowsEffectVisual.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityActiveVolleyOfPoisonArrowsEffectVisual : AbilityActiveVolleyOfArrowsEffectVisual
	{
	}
}
