using System.Collections;

namespace Newtonsoft.Json.Utilities
{
	// Token: 0x02000707 RID: 1799
	internal interface IWrappedDictionary : IDictionary, ICollection, IEnumerable
	{
		// Token: 0x1700086B RID: 2155
		// (get) Token: 0x0600260E RID: 9742
		object UnderlyingDictionary { get; }
	}
}
