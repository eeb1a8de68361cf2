namespace Newtonsoft.Json
{
	// Token: 0x02000549 RID: 1353
	public interface IJsonLineInfo
	{
		// Token: 0x06001978 RID: 6520
		bool HasLineInfo();

		// Token: 0x170004B7 RID: 1207
		// (get) Token: 0x0600197A RID: 6522
		int LineNumber { get; }

		// Token: 0x170004B8 RID: 1208
		// (get) Token: 0x0600197B RID: 6523
		int LinePosition { get; }
	}
}
