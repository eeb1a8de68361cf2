/*
 * Scene singleton holding the bonus bomb radius, which defaults to 1.
 */
using Game.Common;
using Game.Settings;
using UnityEngine;

namespace Game.Settings
{
	public class RuneBonusBomb : SingletonBehaviour<RuneBonusBomb>
	{
		[SerializeField] private int radius = 1;

		public int Radius { get { return radius; } }
	}
}
