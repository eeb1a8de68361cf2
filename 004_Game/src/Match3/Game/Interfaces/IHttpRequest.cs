using System;

namespace Match3.Game.Interfaces
{
	// Token: 0x0200036B RID: 875
	public interface IHttpRequest : IDisposable
	{
		// Token: 0x17000242 RID: 578
		// (get) Token: 0x06001096 RID: 4246
		bool isDone { get; }

		// Token: 0x17000243 RID: 579
		// (get) Token: 0x06001097 RID: 4247
		string error { get; }

		// Token: 0x17000244 RID: 580
		// (get) Token: 0x06001098 RID: 4248
		byte[] bytes { get; }
	}
}
