/*
 * Logging facade for the Match3 namespace. It forwards log calls to an IDebug and move records to
 * an IMoveLog, both fetched from Game.Interface on first use. Every call silently does nothing
 * while no implementation is available. Inside Match3, the name Debug resolves to this class ahead
 * of the UnityEngine one.
 */
using UnityEngine;
using Match3.Game.Interfaces;

namespace Match3
{
	internal static class Debug
	{
		#region Fields

		private static IDebug debug;

		#endregion

		#region Interface

		internal static void Log(string message)
		{
			if (!HasInstance) return;

			debug.Log(message);
		}

		internal static void LogF(string format, params object[] args)
		{
			if (!HasInstance) return;

			debug.LogF(format, args);
		}

		internal static void LogError(string message)
		{
			if (!HasInstance) return;

			debug.LogError(message);
		}

		internal static void LogErrorF(string format, params object[] args)
		{
			if (!HasInstance) return;

			debug.LogErrorF(format, args);
		}

		internal static void LogWarning(string message)
		{
			if (!HasInstance) return;

			debug.LogWarning(message);
		}

		internal static void LogWarningF(string format, params object[] args)
		{
			if (!HasInstance) return;

			debug.LogWarningF(format, args);
		}

		private static bool HasInstance
		{
			get
			{
				// The lookup is retried on every call while it returns null and is cached once it
				// succeeds.
				if (debug == null)
					debug = Game.Interface.Get<IDebug>();
				return !(debug == null);
			}
		}

		internal static class MoveLog
		{
			#region Fields

			private static IMoveLog log;

			#endregion

			#region Interface

			internal static void Add(string move)
			{
				if (!HasInstance) return;

				// Null or empty moves are dropped.
				if (!string.IsNullOrEmpty(move))
					log.Add(move);
			}

			internal static void Add(string format, params object[] args)
			{
				// Formatting runs before the instance check, so its cost is paid even when no move
				// log exists.
				if (!string.IsNullOrEmpty(format))
					Add(string.Format(format, args));
			}

			internal static string Get()
			{
				// Returns an empty string when no move log is available.
				return !HasInstance ? string.Empty : log.Get();
			}

			internal static void Clear()
			{
				if (HasInstance) log.Clear();
			}

			private static bool HasInstance
			{
				get
				{
					if (log == null)
						log = Game.Interface.Get<IMoveLog>();
					return !(log == null);
				}
			}

			#endregion
		}

		#endregion
	}
}
