/*
 * Adds no members; all behaviour comes from AbilityActiveLegolas.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityActiveVolleyOfArrowsBanditReskin : AbilityActiveLegolas
	{
	}
}
