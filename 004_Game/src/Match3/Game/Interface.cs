/*
 * Registry of service objects keyed by the generic argument T, not the instance's runtime type.
 * Registering the same T again replaces the earlier entry.
 */
using System;
using System.Collections.Generic;
using Match3.Game.Interfaces;

namespace Match3.Game
{
	public static class Interface
	{
		private static Dictionary<Type, IBaseInterface> instances = new Dictionary<Type, IBaseInterface>();

		public static void Register<T>(T instance) where T : IBaseInterface
		{
			var t = typeof (T);
			if (instances.ContainsKey(t))
			{
				instances[t] = instance;
			}
			else
			{
				instances.Add(t, instance);
			}
		}

		public static void Unregister<T>() where T : IBaseInterface
		{
			instances.Remove(typeof(T));
		}

		public static void Unregister<T>(T instance) where T : IBaseInterface
		{
			IBaseInterface currentInstance;
			if (instances.TryGetValue(typeof (T), out currentInstance))
			{
				// Removal happens only when the stored instance equals the one given, so a stale
				// owner cannot remove its replacement.
				if (currentInstance.Equals(instance))
				{
					Unregister<T>();
				}
			}
		}

		public static T Get<T>() where T : IBaseInterface
		{
			IBaseInterface instance;
			// An unregistered T yields default(T), which is null for interface types.
			return instances.TryGetValue(typeof(T), out instance) ? (T)instance : default(T);
		}
	}
}
