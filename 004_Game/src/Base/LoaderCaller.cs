/*
 * Loads database text into Loader.ReadDB on wake, from the serialized text assets or from
 * Configs.BaseConfigs when Configs is not empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Base
{
	public sealed class LoaderCaller : ControllerSingletonAbstract<LoaderCaller>
	{
		[SerializeField] private TextAsset[] dbs;

		public List<string> GetConfigs()
		{
			return this.dbs.Select(db => db.text).ToList();
		}

		public void Load()
		{
			var configs = new List<string>();
			// The serialized assets are used only while Configs holds nothing, so base configs
			// already in Configs take their place entirely.
			if(Configs.IsEmpty)
				foreach(var db in this.dbs)
					configs.Add(db.text);
			else
				configs.AddRange(Configs.BaseConfigs);
			Loader.ReadDB(configs.ToArray());
		}

		protected override void Awake()
		{
			base.Awake();
			this.Load();
		}
	}
}
