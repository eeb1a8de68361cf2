/*
 * Holds the trash obstacle's chance as a float defaulting to 0.5 and reports its type as Trash.
 */
using UnityEngine;

namespace Base
{
	public class RuneEnvironmentTrash : RuneEnvironment<RuneEnvironmentTrash>
	{
		private float chance = 0.5f;

		public float Chance
		{
			get { return chance; }
		}

		public override RuneEnvironmentType Type
		{
			get { return RuneEnvironmentType.Trash; }
		}
	}
}
