/*
 * Singleton holding the trash chance as a float (default 0.5). Type reports Trash.
 */
using Game.Common;
using Game.Settings;
using UnityEngine;

namespace Game.Settings
{
	public class RuneEnvironmentTrash : RuneEnvironment<RuneEnvironmentTrash>
	{
		[SerializeField] private float chance = 0.5f;

		public float Chance { get { return chance; } }
		public override RuneEnvironmentType Type { get { return RuneEnvironmentType.Trash; } }
	}
}
