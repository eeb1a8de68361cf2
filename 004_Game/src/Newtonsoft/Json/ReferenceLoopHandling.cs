namespace Newtonsoft.Json
{
	// Token: 0x0200057E RID: 1406
	public enum ReferenceLoopHandling
	{
		// Token: 0x04002ABE RID: 10942
		Error,
		// Token: 0x04002ABF RID: 10943
		Ignore,
		// Token: 0x04002AC0 RID: 10944
		Serialize
	}
}
