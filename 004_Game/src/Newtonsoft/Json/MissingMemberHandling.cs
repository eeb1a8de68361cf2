namespace Newtonsoft.Json
{
	// Token: 0x02000555 RID: 1365
	public enum MissingMemberHandling
	{
		// Token: 0x04002778 RID: 10104
		Ignore,
		// Token: 0x04002779 RID: 10105
		Error
	}
}
