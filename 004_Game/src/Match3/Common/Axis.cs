namespace Match3.Common
{
	// Token: 0x02000334 RID: 820
	public enum Axis
	{
		None = 0,
		// Token: 0x04001E32 RID: 7730
		Horizontal = 1,
		// Token: 0x04001E33 RID: 7731
		Vertical,
		// Token: 0x04001E34 RID: 7732
		Both = 3
	}
}
