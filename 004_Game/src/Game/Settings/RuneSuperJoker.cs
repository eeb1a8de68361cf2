/*
 * Singleton holding the super joker count, which defaults to 15.
 */
using Game.Common;
using Game.Settings;
using UnityEngine;

namespace Game.Settings
{
	public class RuneSuperJoker : SingletonBehaviour<RuneSuperJoker>
	{
		[SerializeField] private int count = 15;

		public int Count { get { return count; } }
	}
}
