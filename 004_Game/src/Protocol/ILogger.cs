namespace Protocol
{
	// Token: 0x02000883 RID: 2179
	public interface ILogger
	{
		// Token: 0x06002A20 RID: 10784
		void Log(string message);

		// Token: 0x06002A21 RID: 10785
		void Warning(string message);

		// Token: 0x06002A22 RID: 10786
		void Error(string message);
	}
}
