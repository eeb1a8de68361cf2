/*
 * Reuses AbilityActiveVolleyOfArrowsVisual unchanged under its own type and declares no members.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityActiveDragonVisual : AbilityActiveVolleyOfArrowsVisual
    {
    }
}
