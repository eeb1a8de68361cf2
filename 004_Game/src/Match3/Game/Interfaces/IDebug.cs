namespace Match3.Game.Interfaces
{
	public interface IDebug : IBaseInterface
	{
		void Log(string message);

		void LogF(string format, params object[] args);

		void LogError(string message);

		void LogErrorF(string format, params object[] args);

		void LogWarning(string message);

		void LogWarningF(string format, params object[] args);
	}
}
