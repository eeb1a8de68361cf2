namespace Newtonsoft.Json.ObservableSupport
{
	// Token: 0x0200065A RID: 1626
	public enum NotifyCollectionChangedAction
	{
		// Token: 0x04002FCF RID: 12239
		Add,
		// Token: 0x04002FD0 RID: 12240
		Remove,
		// Token: 0x04002FD1 RID: 12241
		Replace,
		// Token: 0x04002FD2 RID: 12242
		Move,
		// Token: 0x04002FD3 RID: 12243
		Reset
	}
}
