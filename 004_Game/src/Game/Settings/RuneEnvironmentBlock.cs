/*
 * Singleton settings for block environment tiles: a durability (default 10) and the kinds of
 * destruction that affect them.
 */
using Game.Common;
using Game.Settings;
using UnityEngine;

namespace Game.Settings
{
	public class RuneEnvironmentBlock : RuneEnvironment<RuneEnvironmentBlock>
	{
		/// <summary>
		/// Combo, Bonus and Super are single bits that can be combined. All is -1, which has every
		/// bit set, so a bitwise test against it matches any flag.
		/// </summary>
		public enum DestroyType
		{ 
			Combo = 1,
			Bonus = 2,
			Super = 4,
			All = -1,
		}

		[SerializeField] private int durability = 10;
		[SerializeField] private RuneEnvironmentBlock.DestroyType type = RuneEnvironmentBlock.DestroyType.All;

		public int Durability { get { return durability; } }
		public RuneEnvironmentBlock.DestroyType DestroyFlags { get { return type; } }
		public override RuneEnvironmentType Type { get { return RuneEnvironmentType.Block; } }
	}
}
