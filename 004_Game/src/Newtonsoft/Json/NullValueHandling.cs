namespace Newtonsoft.Json
{
	// Token: 0x02000565 RID: 1381
	public enum NullValueHandling
	{
		// Token: 0x0400286C RID: 10348
		Include,
		// Token: 0x0400286D RID: 10349
		Ignore
	}
}
