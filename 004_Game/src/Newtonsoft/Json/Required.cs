namespace Newtonsoft.Json
{
	// Token: 0x02000590 RID: 1424
	public enum Required
	{
		// Token: 0x04002B7C RID: 11132
		Default,
		// Token: 0x04002B7D RID: 11133
		AllowNull,
		// Token: 0x04002B7E RID: 11134
		Always
	}
}
