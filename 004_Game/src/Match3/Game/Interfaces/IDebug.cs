namespace Match3.Game.Interfaces
{
	// Token: 0x0200035B RID: 859
	public interface IDebug : IBaseInterface
	{
		// Token: 0x06001062 RID: 4194
		void Log(string message);

		// Token: 0x06001063 RID: 4195
		void LogF(string format, params object[] args);

		// Token: 0x06001064 RID: 4196
		void LogError(string message);

		// Token: 0x06001065 RID: 4197
		void LogErrorF(string format, params object[] args);

		// Token: 0x06001066 RID: 4198
		void LogWarning(string message);

		// Token: 0x06001067 RID: 4199
		void LogWarningF(string format, params object[] args);
	}
}
