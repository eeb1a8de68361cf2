/*
 * Singleton holding the super overflow radius, which defaults to 2.
 */
using Game.Common;
using Game.Settings;
using UnityEngine;

namespace Game.Settings
{
	public class RuneSuperOverflow : SingletonBehaviour<RuneSuperOverflow>
	{
		[SerializeField] private int radius = 2;

		public int Radius { get { return radius; } }
	}
}
