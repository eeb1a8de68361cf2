namespace Newtonsoft.Json
{
	// Token: 0x0200056A RID: 1386
	public enum ObjectCreationHandling
	{
		// Token: 0x04002976 RID: 10614
		Auto,
		// Token: 0x04002977 RID: 10615
		Reuse,
		// Token: 0x04002978 RID: 10616
		Replace
	}
}
