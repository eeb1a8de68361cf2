namespace Match3.Game.Interfaces
{
	// Token: 0x0200036F RID: 879
	public interface IMoveLog : IBaseInterface
	{
		// Token: 0x060010A3 RID: 4259
		void Add(string move);

		// Token: 0x060010A4 RID: 4260
		string Get();

		// Token: 0x060010A5 RID: 4261
		void Clear();
	}
}
