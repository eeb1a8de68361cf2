namespace com.adjust.sdk
{
	// Token: 0x02000031 RID: 49
	public enum AdjustEnvironment
	{
		// Token: 0x040000A5 RID: 165
		Sandbox,
		// Token: 0x040000A6 RID: 166
		Production
	}
}
