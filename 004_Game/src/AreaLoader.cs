/*
 * Creates the instances and area systems if they are missing, then gives both the same list of
 * names. The list comes from the "areas" resources when no configs exist; otherwise it holds the
 * config instances followed by the config areas.
 */
using System.Collections.Generic;
using Game.Common;
using Game.Settings;

public sealed class AreaLoader : SingletonMonoBehaviour<AreaLoader>
{
	protected override void Awake()
	{
		base.Awake();

		if (Local.InstancesSystem.Instance == null)
		{
			new Local.InstancesSystem();
		}

		if (Local.AreaSystem.Instance == null)
		{
			new Local.AreaSystem();
		}

		var map = new List<string>();
		if (Configs.IsEmpty)
		{
			LoaderCaller.LoadFromResources(map, "areas");
		}
		else
		{
			map.AddRange(Configs.Instances);
			map.AddRange(Configs.Area);
		}

		Local.InstancesSystem.Instance.Load(map.ToArray());
		Local.AreaSystem.Instance.Load(map.ToArray());
	}
}
