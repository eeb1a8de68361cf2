namespace Match3.Game.Interfaces
{
	// Token: 0x02000356 RID: 854
	public interface IControls : IBaseInterface
	{
		// Token: 0x17000234 RID: 564
		// (get) Token: 0x06001043 RID: 4163
		// (set) Token: 0x06001044 RID: 4164
		bool Enabled { get; set; }
	}
}
