/*
 * Reports the wall obstacle's type and carries no tunable values.
 */
using UnityEngine;

namespace Base
{
	public class RuneEnvironmentWall : RuneEnvironment<RuneEnvironmentWall>
	{
		public override RuneEnvironmentType Type
		{
			get { return RuneEnvironmentType.Wall; }
		}
	}
}
