namespace Newtonsoft.Json
{
	// Token: 0x0200053E RID: 1342
	public enum Formatting
	{
		// Token: 0x0400265D RID: 9821
		None,
		// Token: 0x0400265E RID: 9822
		Indented
	}
}
