using System;

namespace Newtonsoft.Json.Serialization
{
	// Token: 0x020006B4 RID: 1716
	internal interface IMetadataTypeAttribute
	{
		// Token: 0x170007A3 RID: 1955
		// (get) Token: 0x0600237A RID: 9082
		Type MetadataClassType { get; }
	}
}
