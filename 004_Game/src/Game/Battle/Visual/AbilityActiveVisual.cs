/*
 * The empty CoroutineHost gives visuals a separate object on which to run coroutines.
 */
using UnityEngine;

namespace Game.Battle.Visual
{
	public class AbilityActiveVisual : AbilityVisual
	{
		public class CoroutineHost : MonoBehaviour
		{
		}
	}
}
