/*
 * Resource cache for each type pair: on first use, T is loaded from the Resources path given by a
 * new P and is notified with Init. Clear notifies it with Clear and drops the reference. A missing
 * resource logs an error and leaves Prefab null.
 */
using System;
using UnityEngine;

namespace Elsarex.Framework {
	public static class PrefabStatic<P, T>  where P : IPrefabStaticPath, new()  where T : UnityEngine.Object, IPrefabStatic {
		public static T Prefab {get; private set;}

		static PrefabStatic(){
			Reload();
		}

		public static void Clear(){
			T prefab = Prefab;
			if(prefab != null){
				prefab.PrefabStaticEvent(PrefabStaticEventType.Clear);
			}
			
			Prefab = null;
		}

		public static void Reload(){
			string path;
			{
				P prefabPath = new P();
				path = prefabPath.GetPath();
			}
			Prefab = Resources.Load<T>(path);
			
			if(Prefab == null){
				Debug.LogError("Prefab doesn't exist!!! Path: " + path);
				return;
			}

			Prefab.PrefabStaticEvent(PrefabStaticEventType.Init);
		}
	}
}
