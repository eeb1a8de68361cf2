using System;

namespace Protocol
{
	// Token: 0x020008A6 RID: 2214
	[Flags]
	public enum PacketFlags : ushort
	{
		// Token: 0x04003E3F RID: 15935
		GroupMessages = 1,
		// Token: 0x04003E40 RID: 15936
		Zipped = 2,
		// Token: 0x04003E41 RID: 15937
		Debug = 16,
		// Token: 0x04003E42 RID: 15938
		Server = 32,
		// Token: 0x04003E43 RID: 15939
		Unity3D = 64,
		// Token: 0x04003E44 RID: 15940
		Android = 256,
		// Token: 0x04003E45 RID: 15941
		iOS = 512,
		// Token: 0x04003E46 RID: 15942
		Standalone = 1024,
		// Token: 0x04003E47 RID: 15943
		Web = 2048,
		// Token: 0x04003E48 RID: 15944
		MonitoringUtility = 4096
	}
}
