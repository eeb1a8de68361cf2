namespace Match3.Game.Interfaces
{
	// Token: 0x02000378 RID: 888
	public interface ITime : IBaseInterface
	{
		// Token: 0x17000253 RID: 595
		// (get) Token: 0x060010C4 RID: 4292
		float time { get; }

		// Token: 0x17000254 RID: 596
		// (get) Token: 0x060010C5 RID: 4293
		float deltaTime { get; }

		// Token: 0x17000255 RID: 597
		// (get) Token: 0x060010C6 RID: 4294
		float unscaledDeltaTime { get; }

		// Token: 0x17000256 RID: 598
		// (get) Token: 0x060010C7 RID: 4295
		// (set) Token: 0x060010C8 RID: 4296
		float timeScale { get; set; }
	}
}
