namespace Newtonsoft.Json.Utilities
{
	// Token: 0x02000703 RID: 1795
	// (Invoke) Token: 0x06002604 RID: 9732
	public delegate object D1();
}
