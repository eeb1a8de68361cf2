using System;

namespace Newtonsoft.Json.Serialization
{
	// Token: 0x020006B2 RID: 1714
	public interface IContractResolver
	{
		// Token: 0x06002372 RID: 9074
		JsonContract ResolveContract(Type type);
	}
}
