using System;

namespace Newtonsoft.Json
{
	// Token: 0x02000536 RID: 1334
	[Flags]
	public enum DefaultValueHandling
	{
		// Token: 0x0400258F RID: 9615
		Include = 0,
		// Token: 0x04002590 RID: 9616
		Ignore = 1,
		// Token: 0x04002591 RID: 9617
		Populate = 2,
		// Token: 0x04002592 RID: 9618
		IgnoreAndPopulate = 3
	}
}
