using System.Collections;

namespace Newtonsoft.Json.Utilities
{
	// Token: 0x02000708 RID: 1800
	internal interface IWrappedList : IList, ICollection, IEnumerable
	{
		// Token: 0x1700086D RID: 2157
		// (get) Token: 0x06002612 RID: 9746
		object UnderlyingList { get; }
	}
}
