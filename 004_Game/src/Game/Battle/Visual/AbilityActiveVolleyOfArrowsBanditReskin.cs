using UnityEngine;
using Lean.Pool;

namespace Game.Battle.Visual
{
	public class AbilityActiveVolleyOfArrowsBanditReskin : AbilityActiveLegolas
	{
	}
}
