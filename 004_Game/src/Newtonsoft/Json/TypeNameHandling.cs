using System;

namespace Newtonsoft.Json
{
	// Token: 0x02000594 RID: 1428
	[Flags]
	public enum TypeNameHandling
	{
		// Token: 0x04002BFD RID: 11261
		None = 0,
		// Token: 0x04002BFE RID: 11262
		Objects = 1,
		// Token: 0x04002BFF RID: 11263
		Arrays = 2,
		// Token: 0x04002C00 RID: 11264
		Auto = 4,
		// Token: 0x04002C01 RID: 11265
		All = 3
	}
}
