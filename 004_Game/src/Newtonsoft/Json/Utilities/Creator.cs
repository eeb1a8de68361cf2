namespace Newtonsoft.Json.Utilities
{
	// Token: 0x02000702 RID: 1794
	// (Invoke) Token: 0x060025FF RID: 9727
	internal delegate T Creator<T>();
}
