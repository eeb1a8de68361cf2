using System;

namespace Protocol
{
	[Flags]
	public enum PacketFlags : ushort
	{
		GroupMessages = 1,
		Zipped = 2,
		Debug = 16,
		Server = 32,
		Unity3D = 64,
		Android = 256,
		iOS = 512,
		Standalone = 1024,
		Web = 2048,
		MonitoringUtility = 4096
	}
}
