using System;

namespace Newtonsoft.Json
{
	// Token: 0x02000579 RID: 1401
	[Flags]
	public enum PreserveReferencesHandling
	{
		// Token: 0x04002A8C RID: 10892
		None = 0,
		// Token: 0x04002A8D RID: 10893
		Objects = 1,
		// Token: 0x04002A8E RID: 10894
		Arrays = 2,
		// Token: 0x04002A8F RID: 10895
		All = 3
	}
}
