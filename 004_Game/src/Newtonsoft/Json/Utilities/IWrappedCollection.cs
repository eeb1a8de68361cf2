using System.Collections;

namespace Newtonsoft.Json.Utilities
{
	// Token: 0x02000706 RID: 1798
	internal interface IWrappedCollection : IList, ICollection, IEnumerable
	{
		// Token: 0x17000869 RID: 2153
		// (get) Token: 0x0600260A RID: 9738
		object UnderlyingCollection { get; }
	}
}
