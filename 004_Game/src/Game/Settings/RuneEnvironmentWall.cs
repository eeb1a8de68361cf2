/*
 * Singleton with no settings of its own. It only reports Wall as its Type.
 */
using Game.Common;
using Game.Settings;
using UnityEngine;

namespace Game.Settings
{
	public class RuneEnvironmentWall : RuneEnvironment<RuneEnvironmentWall>
	{
		public override RuneEnvironmentType Type { get { return RuneEnvironmentType.Wall; } }
	}
}
