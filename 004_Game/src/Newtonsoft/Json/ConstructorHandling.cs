namespace Newtonsoft.Json
{
	// Token: 0x02000529 RID: 1321
	public enum ConstructorHandling
	{
		// Token: 0x0400250B RID: 9483
		Default,
		// Token: 0x0400250C RID: 9484
		AllowNonPublicDefaultConstructor
	}
}
