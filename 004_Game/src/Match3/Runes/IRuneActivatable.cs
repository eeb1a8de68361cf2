namespace Match3.Runes
{
	// Token: 0x02000427 RID: 1063
	public interface IRuneActivatable
	{
		// Token: 0x17000360 RID: 864
		// (get) Token: 0x0600132D RID: 4909
		// (set) Token: 0x0600132E RID: 4910
		bool ActivateOnDestroy { get; set; }
	}
}
