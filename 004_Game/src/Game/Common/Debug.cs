/*
 * Static logging front that forwards to whatever IDebugStream is assigned to Stream. Every method
 * silently does nothing when Stream is null or the message is null or empty. The F variants call
 * string.Format only after those checks pass, so no formatting work happens without a stream.
 */
namespace Game.Common
{
	public static class Debug
	{
		public interface IDebugStream
		{
			void Log(string message);
			void Warning(string message);
			void Error(string message);
		}
		public static IDebugStream Stream { get; set; }
		
		public static void Log(string message)
		{
			if (!string.IsNullOrEmpty(message) && Stream != null)
			{
				Stream.Log(message);
			}
		}

		public static void LogF(string message, params object[] args)
		{
			if (!string.IsNullOrEmpty(message) && Stream != null)
			{
				// string.Format throws FormatException when a placeholder index exceeds the
				// arguments, for example "{1}" with one argument.
				Stream.Log(string.Format(message, args));
			}
		}

		public static void LogWarning(string message)
		{
			if (!string.IsNullOrEmpty(message) && Stream != null)
			{
				Stream.Warning(message);                
			}
		}

		public static void LogWarningF(string message, params object[] args)
		{
			if (!string.IsNullOrEmpty(message) && Stream != null)
			{
				Stream.Warning(string.Format(message, args));
			}
		}

		public static void LogError(string message)
		{
			if (!string.IsNullOrEmpty(message) && Stream != null)
			{
				Stream.Error(message);
			}
		}

		public static void LogErrorF(string message, params object[] args)
		{
			if (!string.IsNullOrEmpty(message) && Stream != null)
			{
				Stream.Error(string.Format(message, args));
			}
		}
	}
}
