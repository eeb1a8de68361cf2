namespace Newtonsoft.Json
{
	// Token: 0x02000552 RID: 1362
	public enum MemberSerialization
	{
		// Token: 0x040026EE RID: 9966
		OptOut,
		// Token: 0x040026EF RID: 9967
		OptIn
	}
}
