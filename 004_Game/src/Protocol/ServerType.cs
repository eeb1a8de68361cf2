using System;

namespace Protocol
{
	// Token: 0x020008AE RID: 2222
	public enum ServerType
	{
		// Token: 0x04003E8D RID: 16013
		Unknown = 0,
		// Token: 0x04003E8E RID: 16014
		Balancer = 1,
		// Token: 0x04003E8F RID: 16015
		Progress = 2,
		// Token: 0x04003E90 RID: 16016
		Matchmaking = 4,
		// Token: 0x04003E91 RID: 16017
		PvP = 8,
		// Token: 0x04003E92 RID: 16018
		Statistics = 16,
		// Token: 0x04003E93 RID: 16019
		Rating = 32
	}
}
