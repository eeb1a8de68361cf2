/*
 * Base for singleton rune-environment settings. Each subclass reports its RuneEnvironmentType
 * through Type.
 */
using Game.Common;
using Game.Settings;
using UnityEngine;

namespace Game.Settings
{
	public abstract class RuneEnvironment<TypeName> : SingletonBehaviour<TypeName>
		where TypeName : class
	{
		public abstract RuneEnvironmentType Type { get; }
	}
}
