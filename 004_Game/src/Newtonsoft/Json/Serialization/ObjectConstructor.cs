namespace Newtonsoft.Json.Serialization
{
	// Token: 0x020006BE RID: 1726
	// (Invoke) Token: 0x060023B6 RID: 9142
	public delegate object ObjectConstructor<T>(params object[] args);
}
